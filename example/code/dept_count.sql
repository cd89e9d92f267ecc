create or replace function dept_count return number as
  v_count number;
begin
  select count(*) into v_count from dept;
  return v_count;
end dept_count;
/
