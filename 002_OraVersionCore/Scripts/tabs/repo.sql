create table ov$repo (
  projectUID    varchar2(100)  not null,
  relativePath  varchar2(1000) not null,
  sequenceNum   number(10)     not null,
  clientVersion varchar2(20)   not null,
  dateApplied   timestamp      default systimestamp not null,
  hashValue     raw(20),
  constraint ov$repo_pk primary key (projectUID, sequenceNum),
  constraint ov$repo_uk unique (projectUID, relativePath)
);