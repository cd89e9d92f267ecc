/*
 * Flag set of database object kinds a baseline can cover, combinable with bitwise OR.
 */
namespace OraVersion.Core.FileSystem.Baseline
{
    [System.Flags]
    public enum BaselineObjectType
    {
        None = 0,
        Procedure = 0x0001,
        Function = 0x0002,
        PackageSpec = 0x0004,
        PackageBody = 0x0008,
        Trigger = 0x0010,
        View = 0x0020,
        Table = 0x0040,
        Sequence = 0x0080,

        Package = PackageSpec | PackageBody,
        /// <summary>
        /// Covers every single kind except Table and Sequence.
        /// </summary>
        ReplaceableObjects = Procedure | Function | PackageSpec | PackageBody | Trigger | View,
        /// <summary>
        /// 0x00FF sets all eight single-kind bits, from Procedure 0x0001 through Sequence 0x0080.
        /// </summary>
        All = 0x00FF
    }
}
