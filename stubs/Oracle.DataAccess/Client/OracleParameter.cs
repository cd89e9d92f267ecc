// Stand-in for Oracle's data provider (Oracle.DataAccess.Client): only the members that OraVersion
// calls. See README.md.
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        Clob
    }

    public sealed class OracleParameter
    {
        public string ParameterName { get; private set; }

        public object Value { get; set; }

        internal OracleParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }
    }

    public sealed class OracleParameterCollection : List<OracleParameter>
    {
        public OracleParameter this[string name]
        {
            get { return this.First(p => p.ParameterName == name); }
        }

        public OracleParameter Add(string name, object value)
        {
            OracleParameter parameter = new OracleParameter(name, value);
            Add(parameter);
            return parameter;
        }

        public OracleParameter Add(string name, OracleDbType dbType, int size, object value, ParameterDirection direction)
        {
            // The type, size and direction are ignored here, unlike Oracle's provider, which sets
            // them on the parameter.
            return Add(name, value);
        }
    }
}
