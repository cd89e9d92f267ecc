/*
 * Holds the options for a baseline run: the base folder, which schemas to include or exclude, and
 * which object types. The public constructor applies an XML node first and a semicolon-separated
 * string second, then fills in defaults for anything neither source set. String values therefore
 * add to the XML lists and type flags, and can replace the XML base path. The two private flags
 * record whether a base path or a schema was given at all, because the empty initial values cannot
 * show that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace OraVersion.Core.FileSystem.Baseline
{
    public class BaselineSettings
    {
        private List<string> schemas;
        private List<string> excludeSchemas;
        private bool basePathSet = false;
        private bool schemaSet = false;

        public string BasePath { get; private set; }
        public bool AllSchemas { get; private set; }
        public IEnumerable<string> Schemas { get { return schemas.AsReadOnly(); } }
        public IEnumerable<string> ExcludeSchemas { get { return excludeSchemas.AsReadOnly(); } }
        public BaselineObjectType ObjectTypes { get; private set; }

        /// <summary>
        /// Leaves BasePath empty, AllSchemas false and ObjectTypes None; only the public
        /// constructor fills in defaults.
        /// </summary>
        internal BaselineSettings()
        {
            BasePath = string.Empty;
            schemas = new List<string>();
            excludeSchemas = new List<string>();
            ObjectTypes = BaselineObjectType.None;
        }

        public BaselineSettings(XmlNode xmlSettings, string stringSettings) : this()
        {
            if (xmlSettings != null)
            {
                UpdateFromXml(xmlSettings);
            }

            if (!string.IsNullOrEmpty(stringSettings))
            {
                UpdateFromString(stringSettings);
            }

            SetAssumedDefaults();
        }

        /// <summary>
        /// Parses groups such as "base=out; schemas=HR, SALES; types=Procedure,PackageBody". Names
        /// match case-insensitively, values are comma-separated and trimmed, and unrecognised names
        /// are skipped.
        /// </summary>
        private void UpdateFromString(string stringSettings)
        {
            string[] settingsGroups = stringSettings.Split(';');
            foreach (string settingsGroup in settingsGroups)
            {
                string[] nvPair = settingsGroup.Split('=');
                // A name without a value is ignored, as an unknown name is.
                if (nvPair.Length < 2) continue;

                string name = nvPair[0].Trim().ToLower();
                switch (name)
                {
                    case "base":
                    case "basepath":
                        // A base path containing '=' splits into more than two parts and is
                        // ignored; a relative path is resolved against the current directory.
                        if (nvPair.Length == 2 && nvPair[1].Trim() != string.Empty)
                        {
                            BasePath = Path.GetFullPath(nvPair[1].Trim());
                            basePathSet = true;
                        }
                        break;
                    case "schema":
                    case "schemas":
                        IEnumerable<string> schemaValues = nvPair[1].Split(',').Select(v => v.Trim());
                        // all-schemas matches case-insensitively and clears the list, while
                        // duplicate checks on real schema names are case-sensitive, so HR and hr
                        // are both kept. Later groups never switch AllSchemas back off.
                        if (schemaValues.Select(s => s.ToLower()).Contains("all-schemas"))
                        {
                            AllSchemas = true;
                            schemas.Clear();
                        }
                        else
                        {
                            foreach (string schema in schemaValues)
                            {
                                if (!schemas.Contains(schema)) schemas.Add(schema);
                            }
                        }

                        schemaSet = true;
                        break;
                    case "excludeschema":
                    case "excludeschemas":
                        IEnumerable<string> excludeSchemaValues = nvPair[1].Split(',').Select(v => v.Trim());
                        foreach (string excludeSchema in excludeSchemaValues)
                        {
                            if (!excludeSchemas.Contains(excludeSchema)) excludeSchemas.Add(excludeSchema);
                        }
                        break;
                    case "object":
                    case "objects":
                    case "type":
                    case "types":
                        foreach (string value in nvPair[1].Split(',').Select(v => v.Trim()))
                        {
                            // Enum.Parse ignores case here but throws ArgumentException for a name
                            // that is not a BaselineObjectType member; the flags are ORed, so
                            // repeated groups add up.
                            ObjectTypes |= (BaselineObjectType)Enum.Parse(typeof(BaselineObjectType), value, true);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads only the text nodes of basePath, schemas/schema, excludeSchemas/schema and
        /// types/type children. Unlike the string form, it stores the base path as written, without
        /// resolving it to a full path.
        /// </summary>
        private void UpdateFromXml(XmlNode xmlSettings)
        {
            XmlNode basePathNode = xmlSettings.SelectSingleNode("basePath/child::text()");
            if (basePathNode != null && basePathNode.NodeType == XmlNodeType.Text)
            {
                BasePath = basePathNode.Value.Trim();
                basePathSet = true;
            }

            XmlNodeList schemaNodes = xmlSettings.SelectNodes("schemas/schema/child::text()");
            if (schemaNodes.Count > 0)
            {
                // A schema element holding all-schemas, in any case, switches on AllSchemas and
                // discards the other names in that list.
                if (schemaNodes.Cast<XmlNode>().Where(n => n.Value.Trim().ToLower() == "all-schemas").Count() > 0)
                {
                    AllSchemas = true;
                    schemas.Clear();
                }
                else
                {
                    foreach (string nodeValue in schemaNodes.Cast<XmlNode>().Select(n => n.Value.Trim()))
                    {
                        if (!schemas.Contains(nodeValue)) schemas.Add(nodeValue);
                    }
                }
                schemaSet = true;
            }

            XmlNodeList excludeSchemaNodes = xmlSettings.SelectNodes("excludeSchemas/schema/child::text()");
            if (excludeSchemaNodes.Count > 0)
            {
                foreach (string nodeValue in excludeSchemaNodes.Cast<XmlNode>().Select(n => n.Value.Trim()))
                {
                    if (!excludeSchemas.Contains(nodeValue)) excludeSchemas.Add(nodeValue);
                }
            }

            XmlNodeList objectTypeNodes = xmlSettings.SelectNodes("types/type/child::text()");
            if (objectTypeNodes.Count > 0)
            {
                foreach (BaselineObjectType objectType in objectTypeNodes.Cast<XmlNode>().Select(n => (BaselineObjectType)Enum.Parse(typeof(BaselineObjectType), n.Value.Trim(), true)))
                {
                    ObjectTypes |= objectType;
                }
            }
        }

        /// <summary>
        /// Runs after both sources and replaces only a base path or schema never mentioned, or an
        /// empty type set. Input naming only types=Procedure ends with the current directory,
        /// AllSchemas true and just Procedure.
        /// </summary>
        private void SetAssumedDefaults()
        {
            if (!basePathSet)
            {
                // No explicit bass path setting found. Assume the current directory.
                BasePath = Environment.CurrentDirectory;
            }

            if (!schemaSet)
            {
                // No explicit schema assumption was made. Assume all-schemas.
                AllSchemas = true;
            }

            if (ObjectTypes == BaselineObjectType.None)
            {
                // No explicit object types were found so assume them all.
                ObjectTypes = BaselineObjectType.All;
            }
        }
    }
}
