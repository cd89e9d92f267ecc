insert into ov$repo (
  projectUID, relativePath, sequenceNum, clientVersion
) values (
  'OV$ORAVERSION_REPO', 'versions/0_1_0.sql', 1, :clientVersion
);