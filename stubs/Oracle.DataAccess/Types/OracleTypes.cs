// Stand-in for the provider types of Oracle's data provider (Oracle.DataAccess.Types): only the
// members that OraVersion calls. See README.md.
using System.Data.SqlTypes;

namespace Oracle.DataAccess.Types
{
    /// <summary>A character large object; IsNull marks an output that received no value.</summary>
    public sealed class OracleClob
    {
        private readonly string value;

        internal OracleClob(string value)
        {
            this.value = value;
        }

        public bool IsNull
        {
            get { return value == null; }
        }

        public string Value
        {
            get { return value; }
        }
    }

    /// <summary>An Oracle NUMBER; SQLite hands back plain CLR numbers, so the stand-in makes none.</summary>
    public struct OracleDecimal : INullable
    {
        public bool IsNull { get; private set; }

        public decimal Value { get; private set; }
    }

    /// <summary>An Oracle character value; SQLite hands back plain strings, so the stand-in makes none.</summary>
    public struct OracleString : INullable
    {
        public bool IsNull { get; private set; }

        public string Value { get; private set; }
    }
}
