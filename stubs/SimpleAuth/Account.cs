// Stand-in for the SimpleAuth OAuth library (not served): an account signed in with a service.
namespace SimpleAuth
{
    public class Account
    {
    }
}
