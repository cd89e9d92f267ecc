delete from emp;
insert into emp (empno, ename, deptno) values (7369, 'SMITH', 20);
insert into emp (empno, ename, deptno) values (7782, 'CLARK', 10);
