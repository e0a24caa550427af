// Stand-in for macOS Foundation: the standard folders NSFileManager can find.
namespace Foundation
{
    public enum NSSearchPathDirectory : ulong
    {
        ApplicationSupportDirectory = 14
    }
}
