// Stand-in for the SimpleAuth OAuth library (not served): an account signed in with a service.
namespace SimpleAuth
{
    public class Account
    {
        /// <summary>
        /// The service's identifier, as its API was made with.
        /// </summary>
        public string Identifier { get; set; }
    }
}
