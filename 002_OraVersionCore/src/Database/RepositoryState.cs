/*
 * Flag values returned by the repository connector's check, create, upgrade and downgrade calls.
 */
namespace OraVersion.Core.Database
{
    [System.Flags]
    internal enum RepositoryState
    {
        Unknown = 0x0000,
        Identical = 0x0001,
        Compatible = 0x0002,
        Incompatible = 0x0004,
        VersionTooNew = 0x0008,
        NonExistent = 0x0010,

        /// <summary>
        /// Combines Identical and Compatible, so test with bitwise AND: Compatible &amp; Acceptable
        /// is nonzero.
        /// </summary>
        Acceptable = Identical | Compatible
    }
}
