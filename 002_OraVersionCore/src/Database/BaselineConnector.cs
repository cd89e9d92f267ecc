/*
 * Reads schema names, object names and DDL text from an Oracle database so the objects of a schema
 * can be captured as a baseline. Each public method first calls AssertConnected and then runs
 * commands on the inherited connection `conn`, binding parameters by name. Schema lists come from
 * all_users, minus any caller exclusions and a fixed list of account names. Object lists come from
 * all_objects. Source text comes from dbms_metadata, either through get_ddl or, for triggers and
 * tables, through an anonymous PL/SQL block that fills a CLOB output parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;

namespace OraVersion.Core.Database
{
	internal class BaselineConnector : DatabaseConnectorBase, IBaselineConnector
	{
		/// <summary>
		/// Account names that GetSchemaNames always removes, on top of any caller exclusions;
		/// Enumerable.Except uses default string equality, so matching is exact and case-sensitive.
		/// </summary>
		private static readonly string[] standardExcludeList =
			new string[]
				{
					"ANONYMOUS",
					"APPQOSSYS",
					"CTXSYS",
					"DBSNMP",
					"EXFSYS",
					"LBACSYS",
					"MDSYS",
					"MGMT_VIEW",
					"OLAPSYS",
					"ORDDATA",
					"OWBSYS",
					"ORDPLUGINS",
					"ORDSYS",
					"OUTLN",
					"SI_INFORMTN_SCHEMA",
					"SYS",
					"SYSMAN",
					"SYSTEM",
					"WK_TEST",
					"WKSYS",
					"WKPROXY",
					"WMSYS",
					"XDB",
					"APEX_PUBLIC_USER",
					"DIP",
					"FLOWS_30000",
					"FLOWS_FILES",
					"MDDATA",
					"ORACLE_OCM",
					"SPATIAL_CSW_ADMIN_USR",
					"SPATIAL_WFS_ADMIN_USR",
					"XS$NULL",
					"BI",
					"HR",
					"OE",
					"PM",
					"IX",
					"SH"
				};

		public BaselineConnector(IConnectionInfo connectionInfo) : base(connectionInfo)
		{
		}

		public IEnumerable<string> GetSchemaNames(IEnumerable<string> excludeList = null)
		{
			this.AssertConnected();
			List<string> tmpResult = new List<string>();
			using (OracleCommand command = this.conn.CreateCommand())
			{
				// The rows come back sorted by username, and that order carries through to the
				// caller.
				command.CommandText = @"
select username
  from all_users
 where username not in ('SYS','SYSTEM')
 order by username
";

				using (OracleDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						tmpResult.Add(reader["username"].ToString());
					}
				}
			}

			// Except yields distinct elements in first-sequence order and is evaluated lazily over
			// the buffered list. Example: users APP, HR, SCOTT with excludeList [SCOTT] gives just
			// APP, because HR is on the standard list.
			return (excludeList != null ? tmpResult.Except(excludeList) : tmpResult)
				.Except(BaselineConnector.standardExcludeList);
		}

		public IEnumerable<string> GetObjectNames(string schema, string objectType)
		{
			this.AssertConnected();
			List<string> tmpResult = new List<string>();
			using (OracleCommand command = this.conn.CreateCommand())
			{
				// The owner is compared with upper(:schema), so the schema may be passed in any
				// case; object_type is matched exactly and needs the uppercase type name, such as
				// "TABLE".
				command.CommandText = @"
select object_name
  from all_objects
 where owner = upper(:schema)
   and object_type = :object_type
";

				// ODP.NET binds by position unless BindByName is set; here it lets placeholders
				// match parameters by name.
				command.BindByName = true;
				command.Parameters.Add("schema", schema);
				command.Parameters.Add("object_type", objectType);

				using (OracleDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						tmpResult.Add(reader["object_name"].ToString());
					}
				}
			}

			// An object named OV$REPO is never returned, whatever the schema or type asked for.
			return tmpResult.Except(new string[] {"OV$REPO"});
		}

		public string GetSourceCodeObject(string schema, string objectName, string objectType)
		{
			this.AssertConnected();
			using (OracleCommand command = this.conn.CreateCommand())
			{
				command.CommandText = @"
select dbms_metadata.get_ddl(object_type => :object_type, name => :object_name, schema => upper(:schema))
  from dual
";
				// Required here: parameters are added in the order object_type, schema,
				// object_name, but the SQL uses them as object_type, object_name, schema.
				command.BindByName = true;
				command.Parameters.Add("object_type", objectType);
				command.Parameters.Add("schema", schema);
				command.Parameters.Add("object_name", objectName);
				// Trim strips the leading and trailing whitespace that the returned DDL text may
				// carry.
				return command.ExecuteScalar().ToString().Trim();
			}
		}

		/// <summary>
		/// Uses the open/filter/transform interface of dbms_metadata instead of get_ddl so the
		/// SQLTERMINATOR transform parameter can be set. The name filter is not uppercased, unlike
		/// the schema.
		/// </summary>
		public string GetTriggerSourceCodeObject(string schema, string objectName, string objectType)
		{
			this.AssertConnected();
			using (OracleCommand command = this.conn.CreateCommand())
			{
				command.CommandText = @"
declare
  v_Handle number;
  v_TransformHandle number;
  v_Output clob;
begin
  v_Handle := dbms_metadata.open(object_type => :object_type);
  dbms_metadata.set_filter(handle => v_Handle, name => 'SCHEMA', value => upper(:schema));
  dbms_metadata.set_filter(handle => v_Handle, name => 'NAME', value => :object_name);
  v_TransformHandle := dbms_metadata.add_transform(handle => v_Handle, name => 'DDL');
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'SQLTERMINATOR', value => true);
  :output := dbms_metadata.fetch_clob(handle => v_Handle);
end;
";
				command.BindByName = true;
				// The output parameter is added first; with by-name binding its position does not
				// matter.
				command.Parameters.Add("output", OracleDbType.Clob, int.MaxValue, null, ParameterDirection.Output);
				command.Parameters.Add("object_type", objectType);
				command.Parameters.Add("schema", schema);
				command.Parameters.Add("object_name", objectName);
				command.ExecuteNonQuery();

				return ((OracleClob) (command.Parameters["output"].Value)).Value.Trim();
			}
		}

		/// <summary>
		/// Builds the table's DDL, and then the DDL of its indexes that are not system-generated,
		/// joined by a newline. STORAGE and SEGMENT_ATTRIBUTES are turned off to leave storage and
		/// segment clauses out of the text.
		/// </summary>
		public string GetTableSourceCodeObject(string schema, string objectName)
		{
			this.AssertConnected();
			using (OracleCommand command = this.conn.CreateCommand())
			{
				command.CommandText = @"
declare
  v_Handle number;
  v_TransformHandle number;
  v_Output clob;
begin
  v_Handle := dbms_metadata.open(object_type => 'TABLE');
  dbms_metadata.set_filter(handle => v_Handle, name => 'SCHEMA', value => upper(:schema));
  dbms_metadata.set_filter(handle => v_Handle, name => 'NAME', value => :object_name);
  v_TransformHandle := dbms_metadata.add_transform(handle => v_Handle, name => 'DDL');
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'SQLTERMINATOR', value => true);
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'STORAGE', value => false);
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'SEGMENT_ATTRIBUTES', value => false);
  :output := dbms_metadata.fetch_clob(handle => v_Handle);
end;
";

				command.BindByName = true;
				command.Parameters.Add("output", OracleDbType.Clob, int.MaxValue, null, ParameterDirection.Output);
				command.Parameters.Add("schema", schema);
				command.Parameters.Add("object_name", objectName);
				command.ExecuteNonQuery();

				string retVal = ((OracleClob) (command.Parameters["output"].Value)).Value.Trim();

				// Reuses the same command for the index query: BASE_OBJECT_NAME picks the indexes
				// on this table, and set_count 1000 lets one fetch_clob return up to 1000 index
				// definitions in a single CLOB.
				command.CommandText = @"
declare
  v_Handle number;
  v_TransformHandle number;
  v_Output clob;
begin
  v_Handle := dbms_metadata.open(object_type => 'INDEX');
  dbms_metadata.set_filter(handle => v_Handle, name => 'SCHEMA', value => upper(:schema));
  dbms_metadata.set_filter(handle => v_Handle, name => 'BASE_OBJECT_NAME', value => :object_name);
  dbms_metadata.set_filter(handle => v_Handle, name => 'SYSTEM_GENERATED', value => false);
  v_TransformHandle := dbms_metadata.add_transform(handle => v_Handle, name => 'DDL');
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'SQLTERMINATOR', value => true);
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'STORAGE', value => false);
  dbms_metadata.set_transform_param(transform_handle => v_TransformHandle, name => 'SEGMENT_ATTRIBUTES', value => false);
  dbms_metadata.set_count(handle => v_Handle, value => 1000);
  :output := dbms_metadata.fetch_clob(handle => v_Handle);
end;
";

				// The parameters must be cleared before the second run; otherwise adding output,
				// schema and object_name again would duplicate the existing parameters.
				command.Parameters.Clear();
				command.Parameters.Add("output", OracleDbType.Clob, int.MaxValue, null, ParameterDirection.Output);
				command.Parameters.Add("schema", schema);
				command.Parameters.Add("object_name", objectName);
				command.ExecuteNonQuery();

				// With no qualifying indexes the returned CLOB is null, so only the table DDL is
				// returned, with no trailing newline.
				if(!((OracleClob) (command.Parameters["output"].Value)).IsNull)
					retVal += Environment.NewLine
						+ ((OracleClob) (command.Parameters["output"].Value)).Value.Trim();

				return retVal;
			}
		}
	}
}
