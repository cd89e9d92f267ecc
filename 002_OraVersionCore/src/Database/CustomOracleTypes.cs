/*
 * Adds an extension method that turns a value read from an ODP.NET reader or scalar query into a
 * requested CLR type, using a caller-given default for database nulls.
 */
using System;
using System.Data.SqlTypes;
using Oracle.DataAccess.Types;

namespace OraVersion.Core.Database
{
    /// <summary>
    /// Converts raw ODP.NET values into CLR types, returning the fallback for null, DBNull or a
    /// provider value that is null.
    /// </summary>
    internal static class CustomOracleTypes
    {
        public static T As<T>(this object item, T nullReplacement)
        {
            T result;

            if (item != null && !Convert.IsDBNull(item) && !(item is INullable && ((INullable) item).IsNull))
            {
                object value;
                // Oracle provider structs are unwrapped to their CLR Value first, so an
                // OracleDecimal holding 5 becomes the decimal 5.
                if (item is OracleDecimal)
                {
                    value = ((OracleDecimal) item).Value;
                }
                else if (item is OracleString)
                {
                    value = ((OracleString) item).Value;
                }
                else
                {
                    value = item;
                }

                if (value.GetType() == typeof (T))
                {
                    result = (T) value;
                }
                else if (value is IConvertible)
                {
                    // A type mismatch falls back to Convert.ChangeType: the decimal 5 asked for as
                    // long becomes 5L, while a non-IConvertible value of another type throws
                    // InvalidCastException.
                    result = (T) Convert.ChangeType(value, typeof (T));
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
            else
            {
                result = nullReplacement;
            }

            return result;
        }
    }
}
