using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace Chimera.Scan
{
    /// <summary>
    /// Hands out the one image object manager, so that the scan, document and results pages share the
    /// pages.
    /// </summary>
    public static class ImageObjectsLocator
    {
        private static ImageObjectManager _instance;

        public static ImageObjectManager GetImageObjectManagerInstance(IHPFileSystem fileSystem, ILogHelper logger)
        {
            return _instance ?? (_instance = new ImageObjectManager(fileSystem, logger));
        }
    }
}
