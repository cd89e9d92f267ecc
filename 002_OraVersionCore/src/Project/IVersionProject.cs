/*
 * A version project: its identifier, base directory, script locators and the XML node that holds
 * baseline settings.
 */
namespace OraVersion.Core.Project
{
    using System.Xml;

    using OraVersion.Core.Common;
    using OraVersion.Core.FileSystem;

    internal interface IVersionProject
    {
        ProjectUid ProjectUid { get; }

        IDirectoryInfo ProjectBaseDirectory { get; }

        ScriptLocatorContainer Scripts { get; }

        XmlNode BaselineSettingsNode { get; }
    }
}
