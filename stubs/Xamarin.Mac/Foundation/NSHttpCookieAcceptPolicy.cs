// Stand-in for macOS Foundation: which cookies a cookie storage accepts.
namespace Foundation
{
    public enum NSHttpCookieAcceptPolicy : ulong
    {
        Always = 0
    }
}
