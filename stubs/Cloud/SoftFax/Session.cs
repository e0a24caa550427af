// Stand-in for the vendor's fax service client (HP.SoftFax): a fax session as the app asks for it (the
// user, the printer, the page and the address the page's callbacks go to), and the upload id the service
// gives.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace HP.SoftFax
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Session
    {
        public string Session_id { get; set; }

        public string Upload_id { get; set; }

        public string Smart_token { get; set; }

        public string Email_id { get; set; }

        public string First_name { get; set; }

        public string Last_name { get; set; }

        public string Smart_app_lang_country_code { get; set; }

        public SessionPage_name Page_name { get; set; }

        public string Callback_schema { get; set; }

        public Device_info Device_info { get; set; }
    }
}
