create table report_log (
  report_name varchar2(30) not null,
  run_at      timestamp default systimestamp
);
