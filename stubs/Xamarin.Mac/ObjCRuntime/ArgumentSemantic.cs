// Stand-in for macOS ObjCRuntime: how a property of a binding definition holds its value.
namespace ObjCRuntime
{
    public enum ArgumentSemantic
    {
        Assign,
        Copy,
        Retain,
        Strong
    }
}
