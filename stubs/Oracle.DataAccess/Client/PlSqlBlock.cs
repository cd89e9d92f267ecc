// Stand-in for the PL/SQL engine of Oracle's database: runs the dbms_lock and dbms_metadata blocks
// that OraVersion sends. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.DataAccess.Types;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// Runs an anonymous block made of assignments, calls of dbms_lock, dbms_metadata, upper and
    /// raise_application_error, and "if x [not] in (..) then statement; end if;".
    /// </summary>
    internal sealed class PlSqlBlock
    {
        private sealed class MetadataHandle
        {
            public string ObjectType;
            public Dictionary<string, object> Filters = new Dictionary<string, object>();
            public bool Terminator;
            public int Count = 1;
        }

        private readonly OracleConnection connection;
        private readonly OracleParameterCollection parameters;
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<MetadataHandle> handles = new List<MetadataHandle>();

        public PlSqlBlock(OracleConnection connection, OracleParameterCollection parameters)
        {
            this.connection = connection;
            this.parameters = parameters;
        }

        public void Run(string text)
        {
            Match body = Regex.Match(text, @"\bbegin\b(.*)\bend\s*;?\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!body.Success)
            {
                throw Unsupported(text);
            }

            foreach (string statement in Split(body.Groups[1].Value, ";"))
            {
                Execute(statement.Trim());
            }
        }

        private void Execute(string statement)
        {
            Match match;
            if (statement.Length == 0 || Regex.IsMatch(statement, @"^end\s+if$", RegexOptions.IgnoreCase))
            {
                return;
            }

            if ((match = Regex.Match(statement, @"^if\s+(.+?)\s+then\s+(.+)$", RegexOptions.Singleline | RegexOptions.IgnoreCase)).Success)
            {
                if (IsTrue(match.Groups[1].Value))
                {
                    Execute(match.Groups[2].Value);
                }
            }
            else if ((match = Regex.Match(statement, @"^(:?\w+)\s*:=\s*(.+)$", RegexOptions.Singleline)).Success)
            {
                Assign(match.Groups[1].Value, Evaluate(match.Groups[2].Value));
            }
            else
            {
                Evaluate(statement);
            }
        }

        private bool IsTrue(string condition)
        {
            Match match = Regex.Match(condition, @"^(.+?)\s+(not\s+)?in\s*\((.*)\)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw Unsupported(condition);
            }

            string value = Convert.ToString(Evaluate(match.Groups[1].Value));
            bool contained = Split(match.Groups[3].Value, ",").Any(item => Convert.ToString(Evaluate(item)) == value);
            return match.Groups[2].Success ? !contained : contained;
        }

        private void Assign(string target, object value)
        {
            if (target.StartsWith(":"))
            {
                parameters[target.Substring(1)].Value = value;
            }
            else
            {
                variables[target] = value;
            }
        }

        private object Evaluate(string expression)
        {
            expression = expression.Trim();
            List<string> parts = Split(expression, "||");
            Match match;
            if (parts.Count > 1)
            {
                return string.Concat(parts.Select(part => Convert.ToString(Evaluate(part))));
            }
            if ((match = Regex.Match(expression, @"^'((?:[^']|'')*)'$")).Success)
            {
                return match.Groups[1].Value.Replace("''", "'");
            }
            if (Regex.IsMatch(expression, @"^-?\d+$"))
            {
                return long.Parse(expression);
            }
            if (Regex.IsMatch(expression, @"^(true|false)$", RegexOptions.IgnoreCase))
            {
                return bool.Parse(expression);
            }
            if ((match = Regex.Match(expression, @"^:(\w+)$")).Success)
            {
                return parameters[match.Groups[1].Value].Value;
            }
            if ((match = Regex.Match(expression, @"^([\w.]+)\s*\((.*)\)$", RegexOptions.Singleline)).Success)
            {
                return Call(match.Groups[1].Value.ToLowerInvariant(), match.Groups[2].Value);
            }
            if (variables.ContainsKey(expression))
            {
                return variables[expression];
            }
            throw Unsupported(expression);
        }

        private object Call(string name, string argumentList)
        {
            // Named arguments are kept under their names, positional ones under their position.
            Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            List<string> items = Split(argumentList, ",");
            for (int i = 0; i < items.Count; i++)
            {
                Match named = Regex.Match(items[i], @"^\s*(\w+)\s*=>\s*(.+)$", RegexOptions.Singleline);
                args[named.Success ? named.Groups[1].Value : i.ToString()] = named.Success ? named.Groups[2].Value : items[i];
            }

            switch (name)
            {
                case "upper":
                    return Convert.ToString(Evaluate(args["0"])).ToUpperInvariant();
                case "raise_application_error":
                    throw new OracleException(-Convert.ToInt32(Evaluate(args["0"])), Convert.ToString(Evaluate(args["1"])));
                case "dbms_lock.allocate_unique":
                    // The handle of a named lock is its name.
                    Assign(args["lockhandle"].Trim(), Evaluate(args["lockname"]));
                    return null;
                case "dbms_lock.request":
                    return connection.RequestLock((string)Evaluate(args["lockhandle"]),
                        args.ContainsKey("timeout") ? Convert.ToInt32(Evaluate(args["timeout"])) : 32767);
                case "dbms_lock.release":
                    return connection.ReleaseLock((string)Evaluate(args["lockhandle"]));
                case "dbms_metadata.open":
                    handles.Add(new MetadataHandle { ObjectType = (string)Evaluate(args["object_type"]) });
                    return (long)handles.Count;
                case "dbms_metadata.set_filter":
                    Handle(args["handle"]).Filters[(string)Evaluate(args["name"])] = Evaluate(args["value"]);
                    return null;
                case "dbms_metadata.add_transform":
                    // Oracle gives back a separate transform handle. Here the open handle itself
                    // is returned, so the transform_handle of set_transform_param reaches the same
                    // MetadataHandle through Handle.
                    return Evaluate(args["handle"]);
                case "dbms_metadata.set_transform_param":
                    // Only SQLTERMINATOR has an effect here; every other transform parameter is
                    // accepted and ignored, whereas Oracle applies them to the generated text.
                    if ((string)Evaluate(args["name"]) == "SQLTERMINATOR")
                    {
                        Handle(args["transform_handle"]).Terminator = (bool)Evaluate(args["value"]);
                    }
                    return null;
                case "dbms_metadata.set_count":
                    Handle(args["handle"]).Count = Convert.ToInt32(Evaluate(args["value"]));
                    return null;
                case "dbms_metadata.fetch_clob":
                    // Each call returns the same first Count objects again, whereas Oracle's
                    // fetch_clob moves on to the next objects on each call and returns null once
                    // all have been fetched.
                    return Fetch(Handle(args["handle"]));
                default:
                    throw Unsupported(name);
            }
        }

        private MetadataHandle Handle(string expression)
        {
            return handles[Convert.ToInt32(Evaluate(expression)) - 1];
        }

        /// <summary>
        /// The create text of the first Count objects that pass the filters, each with its
        /// terminator when asked for ("/" after PL/SQL, ";" after SQL); a null Clob when none do.
        /// </summary>
        private OracleClob Fetch(MetadataHandle handle)
        {
            Func<string, string> filter = key => handle.Filters.ContainsKey(key) ? (string)handle.Filters[key] : null;
            bool plSql = !new[] { "TABLE", "INDEX", "VIEW", "SEQUENCE" }.Contains(handle.ObjectType);
            List<string> ddl = connection.GetDdl(handle.ObjectType, filter("SCHEMA"), filter("NAME"), filter("BASE_OBJECT_NAME"))
                .Take(handle.Count)
                .Select(text => !handle.Terminator ? text : plSql ? text + Environment.NewLine + "/" : text + ";")
                .ToList();
            return new OracleClob(ddl.Count == 0 ? null : string.Join(Environment.NewLine, ddl));
        }

        /// <summary>Splits at each separator that stands outside quotes and brackets.</summary>
        private static List<string> Split(string text, string separator)
        {
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (c == '(' || c == ')'))
                {
                    depth += c == '(' ? 1 : -1;
                }
                else if (!quoted && depth == 0 && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + separator.Length;
                    i = start - 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        private static OracleException Unsupported(string text)
        {
            return new OracleException(6550, "the stand-in cannot run this PL/SQL: " + text.Trim());
        }
    }
}
