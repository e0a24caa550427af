/*
 * Holds, as one constant, the file name of a native dynamic library.
 */
namespace IXVEVO.PageLiftProxy
{
    public class LibDefinitions
    {
        public const string WrapperDll = "libHPPageLift.OSX.dylib";
    }
}
