using Ninject.Modules;

namespace OraVersion.Core.FileSystem
{
    /// <summary>
    /// Binds the file system that the run works on.
    /// </summary>
    internal class FileSystemModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IFileSystem>().To<NormalFileSystem>();
        }
    }
}
