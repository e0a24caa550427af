// Stand-in for the vendor's sign-in service (IXVEVO.Jarvis.Auth): the authorization service behind the logon service; its
// endpoint here is the sign-in prompt on the stand-in screen, which is always there.
namespace IXVEVO.Jarvis.Auth
{
    public class AuthService
    {
        public bool AreEndpointsInitialized
        {
            get { return true; }
        }
    }
}
