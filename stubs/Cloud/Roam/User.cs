// Stand-in for the vendor's account service client (IXVEVO.Roam): a user of the account service.
namespace IXVEVO.Roam
{
    public class User
    {
        public string AccountId { get; set; }
    }
}
