/*
 * Holds shared string and integer constants for talking to connected web services: HTTP header
 * names, auth schemes, MIME types, OAuth path and query fragments, stored token key names and
 * service path segments. Every member is const, so its value is copied into each compiled caller,
 * and a change reaches another assembly only after that assembly is rebuilt.
 */
namespace IXVEVO.HpConnected
{
    public static class HpConnectedConstants
    {
        public const string AUTHORIZATION_SCHEME_BEARER = "Bearer";
        public const string HPCONNECTED_DIVIDER = ":";
        public const string EQUALSIGN = "=";
        public const string AMP = "&";
        public const string LESS_THAN = "<";
        /// <summary>
        /// Equals the -1 that String.IndexOf returns when no match is found.
        /// </summary>
        public const int INVALID_INDEX = -1;
        public const string KEY_AUTHORIZATION = "Authorization";
        public const string KEY_LOCATION = "Location";
        public const string DATA_TYPE_JSON = "application/json";
        public const string DATA_TYPE_XML = "application/xml";
        public const string DATA_TYPE_MULTIPART = "multipart/mixed";
        public const string DATA_TYPE_FORM = "application/x-www-form-urlencoded";
        /// <summary>
        /// Fragments ending in '=' expect a value to be appended, and the '&amp;'-prefixed ones
        /// follow a query that already has '?'. For example "oauth/ui/authorizeweb?client_id=" +
        /// "a" + "&amp;redirect_uri=" + "b" + "&amp;response_type=code" gives
        /// "oauth/ui/authorizeweb?client_id=a&amp;redirect_uri=b&amp;response_type=code".
        /// </summary>
        public const string CLIENT_ID = "oauth/ui/authorizeweb?client_id=";
        public const string ACCESS_CODE = "oauth/puma/v1/token?client_id=";
        public const string TOKEN_EXCHANGE = "oauth/puma/v1/tokenexchange/HPID";
        public const string VALIDATE = "oauth/puma/validate";
        public const string REDIRECT = "&redirect_uri=";
        public const string RESPONSE_TYPE = "&response_type=code";
        public const string DIALOG_THEME = "&theme=RWD";
        public const string AUTHCODE = "authcode=";
        public const string BASIC = "Basic";
        public const string ACCESS_TOKEN = "accessToken";
        public const string REFRESH_TOKEN = "refreshToken";
        public const string LAST_USER_NAME = "LastUserName";
        public const string EXPIRESIN = "expiresIn";
        /// <summary>
        /// These two carry the OAuth 2 grant_type values authorization_code and refresh_token, and
        /// each ends where the code or token value is appended.
        /// </summary>
        public const string AUTHORIZATION_TAG = "&grant_type=authorization_code&code=";
        public const string REFRESH_TAG = "&grant_type=refresh_token&refresh_token=";
        public const string SERVICE_ACCESS_CODE = "oauth/puma/token?grant_type=client_credentials";
        public const string TOKEN_PATH = "oauth/puma/token";
        public const string AUTHORIZATION_PATH = "oauth/ui/authorizeweb";
        public const string SERVICE_AUTH = "SERVICE_AUTH_PLACEHOLDER";
        public const string DEVICESTAB = "goToDevices";
        public const string SERVICE = "SERVICE";
        public const string USER = "USER";
        public const string PAM_USER_CLIENT_URI = "pam/services/pam/users/email=";
        public const string UID = "uid";
        /// <summary>
        /// The element forms keep the angle brackets of an XML start tag, unlike UID and EMAIL.
        /// </summary>
        public const string UID_ELEMENT = "<uid>";
        public const string EMAIL = "emailAddress";
        public const string EMAIL_ELEMENT = "<emailAddress>";
        public const string PAM_USER_ID_URI = "pam/services/pam/users/minimumDetails/userId=";
        public const string DM_OWNERSHIPS_URI = "ownerships?ownerid=";
        public const string AV_VERSION = "v1/";
        public const string AV_OWNERSHIP_URI = "ownerships?user_id=";
        public const string AV_PRINTER_SN_URI = "printer?SN_key=";
        public const string AV_PRINTERS_STATUS_URI = "printers/status/";
        public const string AV_PRINTERS_INFO_URI = "printers/info/";
        public const string EDS_CLOUD_URI = "entities?cloud-id=";
        public const string SR_VERSION = "v2/";
        public const string SR_JOBTYPE_PRINT = "job_types/render_to_print/jobs";
        public const string SR_JOBTYPE_PDF = "job_types/render_to_pdf/jobs";
        public const string HPID_GRANTTYPE = "grant_type=HPID&token=";
        /// <summary>
        /// A composite format string: string.Format(CLIENT_ID_SECRET, "x", "y") yields
        /// "&amp;client_id=x&amp;client_secret=y".
        /// </summary>
        public const string CLIENT_ID_SECRET = "&client_id={0}&client_secret={1}";
        /// <summary>
        /// These lack a trailing slash while the helper paths start with one, so "api/1" +
        /// GET_AUTHORIZED_API joins with a single slash; AV_VERSION and SR_VERSION instead end with
        /// a slash.
        /// </summary>
        public const string HPC3_VERSION = "api/1";
        public const string HPC3_VERSION2 = "api/2";
        public const string GET_AUTHORIZED_API = "/helper/print-anywhere/authorized-printers";
        public const string GET_ACCESS_API = "/helper/print-anywhere/foreign-access";
    }
}
