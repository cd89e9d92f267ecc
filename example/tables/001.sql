create table dept (
  deptno number(2) primary key,
  dname  varchar2(14) not null
);

insert into dept (deptno, dname) values (10, 'ACCOUNTING');
insert into dept (deptno, dname) values (20, 'RESEARCH');
