// Stand-in for macOS Foundation: where NSFileManager looks for a standard folder.
namespace Foundation
{
    [System.Flags]
    public enum NSSearchPathDomain : ulong
    {
        User = 1
    }
}
