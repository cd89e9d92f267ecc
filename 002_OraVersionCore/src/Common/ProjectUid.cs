namespace OraVersion.Core.Common
{
    /// <summary>
    /// Identifies a project in the repository; made from the uid string by an explicit cast.
    /// </summary>
    internal class ProjectUid
    {
        private readonly string uid;

        private ProjectUid(string uid)
        {
            this.uid = uid;
        }

        public static explicit operator ProjectUid(string uid)
        {
            return new ProjectUid(uid);
        }

        public override string ToString()
        {
            return this.uid;
        }
    }
}
