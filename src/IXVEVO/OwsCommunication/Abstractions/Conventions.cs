/*
 * Shared string constants for the OWS service: versioned endpoint paths, HTTP header and
 * content-type values, JSON keys and parameter names read from or written to OWS messages, and UI
 * command names. It also holds one lookup table that turns device-purpose strings into
 * DevicePurposeEnum values. Everything is static, so callers read these values directly without
 * creating an instance.
 */
using System.Collections.Generic;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.OwsCommunication.Abstractions
{
    public static class Conventions
    {
        public const string OWS_VERSIONNUMBER_SESSION = "v7/installs";
        /// <summary>
        /// Same path as OWS_VERSIONNUMBER_SESSION plus a trailing slash, so a caller can append an
        /// install id straight after it.
        /// </summary>
        public const string OWS_VERSIONNUMBER_SESSIONID = "v7/installs/";
        public const string OWS_VERSIONNUMBER_CONFIG = "v7/config";
        public const string OWS_VERSIONNUMBER_ACCOUNTCHECK = "v7/accountFeatures";
        public const string OWS_VERSIONNUMBER_USERSESSION = "v7/ucdeUser";
        /// <summary>
        /// Like the pair above, the trailing slash lets a user-session id be appended, e.g.
        /// "v7/ucdeUser/" + id.
        /// </summary>
        public const string OWS_VERSIONNUMBER_USERSESSIONID = "v7/ucdeUser/";
        /// <summary>
        /// Name of the Basic HTTP authentication scheme.
        /// </summary>
        public const string AUTH_BASIC = "Basic";
        public const string CONTENT_PLAIN = "text/plain; charset=UTF-8";
        public const string DATA_TYPE_JSON = "application/json";
        /// <summary>
        /// The 300 and 180 variants are ready-made query suffixes with the wait time in seconds
        /// already filled in.
        /// </summary>
        public const string OWS_ACTIONS_TIMEOUT_300 = "/actions/next?timeout=300";
        public const string OWS_ACTIONS_TIMEOUT_180 = "/actions/next?timeout=180";
        /// <summary>
        /// Open-ended form for other wait times: "/actions/next?timeout=" + 60 gives
        /// "/actions/next?timeout=60".
        /// </summary>
        public const string OWS_ACTIONS_TIMEOUT = "/actions/next?timeout=";
        public const string OWS_KEY_URL = "url";
        public const string OWS_KEY_ID = "id";
        public const string OWS_KEY_OPTION = "option";
        public const string OWS_KEY_TIMEOUT = "timeout";
        public const string OWS_KEY_ON_CHANGE = "onChange";
        public const string OWS_KEY_DECLARE = "declare";
        public const string OWS_KEY_WAITFORCOMPLETION = "waitForCompletion";
        public const string OWS_KEY_USER_CONSENT = "userConsent";
        public const string OWS_KEY_DEVICE_PURPOSE = "devicePurpose";
        public const string OWS_KEY_NUMBER_EMPLOYEES_MIN = "numberOfEmployeesMin";
        public const string OWS_KEY_NUMBER_EMPLOYEES_MAX = "numberOfEmployeesMax";
        public const string OWS_KEY_WIDTH = "width";
        public const string OWS_KEY_HEIGHT = "height";
        public const string OWS_KEY_STAGE = "stage";
        public const string OWS_KEY_AC_LANDINGPAGE = "accountLandingPage";
        public const string OWS_KEY_SIGNUP = "signup";
        public const string OWS_KEY_CONTINUATION = "continuationUrl";
        public const string OWS_KEY_COMPLETIONCODE = "completionCode";
        public const string OWS_KEY_AUTHURL = "authUrl";
        public const string OWS_KEY_REDIRECTURL = "appRedirectUrl";
        public const string OWS_KEY_PROMPT = "prompt";
        public const string OWS_KEY_HIDECREATE = "hide_create";
        public const string OWS_KEY_INCLUDE_COUNTRIES = "includeCountries";
        public const string OWS_KEY_INCLUDE_LANGUAGES = "includeLanguages";
        public const string OWS_KEY_INCLUDE_COUNTRY = "country";
        public const string OWS_KEY_INCLUDE_LANGUAGE = "language";
        public const string OWS_OOBE_COMPLETED = "completed";
        public const string OWS_KEY_USER_ONBOARDING_COMPLETED = "userOnboardingCompleted";
        public const string OWS_KEY_FORCE_TOKEN_EXCHANGE = "forceTokenExchange";
        public const string OWS_KEY_SHOW_PROGRESS = "showProgress";
        public const string OWS_KEY_DURATION = "duration";
        public const string OWS_KEY_ACTIVITIES = "activities";
        /// <summary>
        /// Parameter name rather than a key; it follows the PARAM prefix, not the KEY prefix used
        /// above.
        /// </summary>
        public const string OWS_PARAM_FWUPDATE_START = "fwUpdateStart";
        /// <summary>
        /// The three names below are command strings, not OWS JSON keys.
        /// </summary>
        public const string NAVIGATEURI = "NavigateUri";
        public const string SHOWWEBFRAME = "ShowWebFrame";
        public const string STOPWEBFRAME = "StopWebFrame";

        /// <summary>
        /// Uses the default string comparer, so keys are case-sensitive: "homeBusiness" matches but
        /// "HomeBusiness" does not. The indexer throws KeyNotFoundException for an unknown key,
        /// while TryGetValue returns false. The field is readonly, but the dictionary itself can
        /// still be changed.
        /// </summary>
        public static readonly Dictionary<string, DevicePurposeEnum> DevicePurposeStringToDevicePurposeEnumMap = new Dictionary<string, DevicePurposeEnum>
        {
            { "business", DevicePurposeEnum.Business },
            { "homeBusiness", DevicePurposeEnum.HomeBusiness },
            { "homePersonal", DevicePurposeEnum.HomePersonal },
            { "homeTelecommuter", DevicePurposeEnum.HomeTelecommuter },
            { "homeWorkUse", DevicePurposeEnum.HomeWorkUse },
            { "undefined", DevicePurposeEnum.Undefined },
        };
    }
}
