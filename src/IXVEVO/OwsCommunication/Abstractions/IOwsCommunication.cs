/*
 * Defines the contract for an OWS session client. Device, session and user session state are held
 * in settable properties. Async calls create, update and end sessions and fetch setup commands.
 * Further members report action completion, set up the logon service and raise an event when user
 * onboarding completes.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.Discovery;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.OwsCommunication.Abstractions
{
    public interface IOwsCommunication
    {
        Jarvis.DeviceSvcs.DeviceDataContract CurrentDevice { get; set; }
        OwsSessionData SessionData { get; set; }
        OwsUserSessionData UserSessionData { get; set; }
        IConnectionHelper ConnectionHelper { get; set; }
        bool IsPhone { get; set; }

        ILogonService LogonService { get;}
        
        string FirstPrintUrl { get; set; }
        string UserUrlForPatch { get; set; }

        string UserSessionUrl { get; set; }
        string InstallSessionUrl { get; set; }

        Task InitializeSessionData();
        string GetJsonString<T>(T data);
        Task<string> CreateOwsSession(string owsDataJson);
        Task<string> CreateUserSession(string json);
        Task<bool> UpdateOwsSession(string sessionUrl, string json);
        Task<string> GetSessionUrl(string id);
        Task<OwsActions> GetSetupCommands(string sessionUrl);
        /// <summary>
        /// Reports an action's result as a CompletionCodeEnum value, where Success is 0 and
        /// failures are negative.
        /// </summary>
        Task<bool> SetActionCompletion(OwsAction owsAction, CompletionCodeEnum result, object owsSession = null, bool fromUserSession = false);
        Task<bool> EndOwsSession();

        Task DisplayError();
        Task CancelSession();
        Task<OwsDefaultSettings> GetOWSConfig();


        Task<OwsAccountCreation> CheckAccountCreation(string json);

        /// <summary>
        /// Nullable, so besides true and false it can hold no value at all.
        /// </summary>
        bool? SetAccountCreationOptedOut
        {
            get; set;
        }

        Task<ILogonService> InitializeLogonService(bool bForce = false);

        Task StartDownloadOfFirstPrintDoc(string firstPrintUrl);

        Task<CompletionCodeEnum> LaunchAuthBrowser(string oobeLoadUrl);

        Task InitializeUserSessionData();

        void InvokeUserOnboardingCompleteEvent();

        event OwsCommunications.UserOnboardingCompletedEventHandler OnUserOnboardingCompleted;
    }
}
