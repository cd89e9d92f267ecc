create table emp (
  empno  number(4) primary key,
  ename  varchar2(10) not null,
  deptno number(2) references dept (deptno)
);

create index emp_deptno_ix on emp (deptno);
