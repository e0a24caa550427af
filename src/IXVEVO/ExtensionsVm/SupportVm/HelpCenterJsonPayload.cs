/*
 * Holds a url with client id, url hash and user token strings; ToString returns only the url.
 */
namespace IXVEVO.ExtensionsVm.SupportVm
{
    public class HelpCenterJsonPayload
    {
        public string url;

        public string clientId;

        public string urlHash;
        public string userToken;
        public override string ToString()
        {
            return url;
        }
    }
}
