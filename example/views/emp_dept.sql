create or replace view emp_dept as
select e.ename, d.dname
  from emp e
  join dept d on d.deptno = e.deptno;
