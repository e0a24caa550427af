using System.Collections.Generic;

namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// The cookies the program's web views share.
    /// </summary>
    public interface IHpCookieManager
    {
        List<HpCookie> GetCookies(string webUri);

        bool ClearAllCookies(string webUri);

        bool UpdateCookie(string webUri, HpCookie hpCookie);
    }
}
