// Stand-in for the vendor's fax service client (HP.SoftFax): the fax page a session opens on.
namespace HP.SoftFax
{
    public enum SessionPage_name
    {
        Home,
        History
    }
}
