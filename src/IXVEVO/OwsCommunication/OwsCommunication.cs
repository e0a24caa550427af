/*
 * Declares the result codes, state names and command names used in the OWS setup flow, plus a
 * contract for queues of pending and failed action commands.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.OwsCommunication
{
    /// <summary>
    /// Success is 0 and every failure code is negative, with PrinterClaimedByOtherUser at -100.
    /// Unknown is 99 even though it is listed first, so default(CompletionCodeEnum) reads as
    /// Success, not Unknown.
    /// </summary>
    public enum CompletionCodeEnum
    {
        Unknown = 99,
        Success = 0,
        CommandNotSupported = -1,
        LostCommunication = -2,
        InsufficientPermission = -3,
        InvalidParameter = -4,
        UserCancelled = -5,
        CommandFailedUnknownFailure = -6,
        CannotBeDoneAgainAlreadyPerformed = -7,
        EnableFailedFwUpdateReqd = -8,
        TimedOut = -9,
        FwUpdatePutNotAcceptedByPrinter = -10,
        FWUpdatePrinterDoesNotHaveNetworkAccess = -11,
        FWUpdateNonSucessFinalState = -12,
        SucessfullUpgradeProcessNotStarted = -13,
        PrinterClaimedByOtherUser = -100
    }

    /// <summary>
    /// Pending and failed actions live in ConcurrentQueue instances, which allow enqueue and
    /// dequeue from several threads without locks. QueueTasks is a plain List&lt;Task&gt; with no
    /// built-in synchronization.
    /// </summary>
    public interface IActionCommands
    {
        ConcurrentQueue<OwsAction> Queue { get; }
        ConcurrentQueue<OwsFailedActionComplete> FailedQueue { get; }
        List<Task> QueueTasks { get; }
        int FailedCount { get; }

        bool Enqueue(OwsAction command);
        void Clear();
        bool AddNotComplete(OwsAction command, CompletionCodeEnum result);
    }

    public enum OobeOwsResult
    {
        Success,
        Failed,
        Next,
        Cancel,
        Done
    }

    public enum OobeOwsState
    {
        NotStarted,
        CheckHpcLogin,
        ShowValueProp,
        ShowLogin,
        UserLoggedIn,
        UserFailedLogIn,
        StartUserSession,
        StartSession,
        GetSessionUrl,
        GetSetupCommands,
        InFwUpdate,
        EndSession,
        Cancelled,
        Error,
        ErrorMinLedm,
        Finished
    }

    /// <summary>
    /// Several of these enums use lowercase member names; ToString() returns each name exactly as
    /// written, so renaming a member changes that text.
    /// </summary>
    public enum OwsActivities
    {
        printerInstallSession,
        firstPrint,
        printFromOtherDevices,
        addPrinter
    }

    public enum OwsConnectivityToDeviceEnum
    {
        network,
        USB,
        WiFiDirect,
        notConnected
    }

    public enum OwsSetupHostOsTypeEnum
    {
        Windows,
        WindowsMobile,
        OSX,
        Android,
        iOS
    }

    public enum OwsSetupOnboardingType
    {
        unknown,
        freshInstall,
        appUpgrade,
        lockedTile,
        tokenRefreshFailure,
        printerSetup,
        signin,
        signup
    }

    /// <summary>
    /// Members take implicit values in declared order, starting from StartWebFrame at zero, so
    /// reordering them changes their numeric values.
    /// </summary>
    public enum OwsSupportedActionsEnum
    {
        StartWebFrame,
        ConfigAutoFWUpdate,
        GetOobeStatus,
        GetProductStatus,
        GetInstantInkSuppliesInfo,
        ConfigDeviceAnalytics,
        SetInkSubscriptionDeclare,
        EnableWebServices,
        GetClaimPostcard,
        LaunchWebBrowser,
        SetSetupOOBEStage,
        CalibratePrinter,
        SkipCalibration,
        GetSupportedLocales,
        SetLocale,
        SetOWSSetupCompletedFlag,
        SignInHp,
        ForceSignInHp,
        SetUserOnboardingCompleted,
        TriggerFwUpdate,
        ExitPostFwUpdate,
        PerformPostOwsActivities,
        LaunchAuthBrowser,
        StopWebFrame
    }

}
