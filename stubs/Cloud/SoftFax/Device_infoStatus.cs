// Stand-in for the vendor's fax service client (HP.SoftFax): whether the session's printer is online.
namespace HP.SoftFax
{
    public enum Device_infoStatus
    {
        Online,
        Offline
    }
}
