/*
 * Declares Xamarin.Mac binding definitions that map native diagnostic types to C#. It covers
 * long-backed enums for test, request, diagnose and fix codes, and interfaces whose Export
 * attributes name the Objective-C selectors the generator binds. A request carries a test ID,
 * request type and print queue name. A response carries the test ID, elapsed time, and strong
 * references to diagnose and fix info objects.
 */
using System;
using Foundation;
using JavaScriptCore;
using ObjCRuntime;

namespace MacPSDrBindingLib
{
    ///
    /// Enums
    /// 
    [Native]
    public enum PsdrLogLevel : long
    {
        /// <summary>
        /// Values must follow the native declaration order because they cross the boundary as plain
        /// integers. Here All=0 up to Error=6.
        /// </summary>
        All = 0,
        Enter,
        Exit,
        Debug,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// [Native] marks the enum as a native NSInteger, so the long backing matches the native width.
    /// </summary>
    [Native]
    public enum RequestType : long
    {
        /// <summary>
        /// Starting at -1 makes the next members 0 and 1: DiagnoseAndFixProblems=0,
        /// DiagnoseProblems=1.
        /// </summary>
        Unknown = -1,
        DiagnoseAndFixProblems,
        DiagnoseProblems,
    }

    [Native]
    public enum TestID : long
    {
        Unknown = -1,
        PrintSpooler,
        PrintJobStuckInQueue,
        PrintQueueErrors,
        PrinterOffline
    }

    [Native]
    public enum DiagnoseResult : long
    {
        NotStarted = 0,
        NoProblemFound,
        ProblemFound,
        InvalidPrintQueueName,
        InternalError
    }

    [Native]
    public enum FixResult : long
    {
        NotStarted = 0,
        Success,
        Failed,
        InvalidPrintQueue
    }

    [Native]
    public enum FixActionStatus : long
    {
        Success = 0,
        Failed
    }

    [Native]
    public enum DetectedProblemID : long
    {
        Unknown = 0,
        SpoolerNotRunning,
        JobsStuckInPrintQueue,
        PrinterStateOffline,
        PrinterStatePaused,
        PrinterQueueError,
        IPAddressNotReachable,
        IPAddressInCorrect
    }

    [Native]
    public enum FixActionID : long
    {
        NoAction = 0,
        ClearPrintJob,
        SetPrinterStatusResume,
        DeviceEnable
    }

    ///
    /// PsdrTestRequest.h
    /// 
    [BaseType(typeof(NSObject), Name = "_TtC15HPDiagnosticKit15PsdrTestRequest")]
    interface PsdrTestRequest
    {
        /// <summary>
        /// Assign fits a plain enum value, which is copied rather than retained.
        /// </summary>
        [Export("testID", ArgumentSemantic.Assign)]
        TestID TestID { get; set; }

        [Export("requestType", ArgumentSemantic.Assign)]
        RequestType RequestType { get; set; }

        [Export("printQueueName")]
        string PrintQueueName { get; set; }
    }

    ///
    /// PsdrTestResponse.h
    /// 
    [BaseType(typeof(NSObject), Name = "_TtC15HPDiagnosticKit16PsdrTestResponse")]
    [DisableDefaultCtor]
    interface PsdrTestResponse
    {
        /// <summary>
        /// DisableDefaultCtor means C# gets no parameterless constructor for this type.
        /// </summary>
        [Export("testId", ArgumentSemantic.Assign)]
        TestID TestId { get; set; }

        [Export("timeElapsed")]
        string TimeElapsed { get; set; }

        /// <summary>
        /// Strong keeps the info object retained while the response holds it.
        /// </summary>
        [Export("diagnoseInfo", ArgumentSemantic.Strong)]
        PsdrDiagnoseInfo DiagnoseInfo { get; set; }

        [Export("fixInfo", ArgumentSemantic.Strong)]
        PsdrFixInfo FixInfo { get; set; }
    }

    ///
    /// PsdrResult.h
    ///
    [BaseType(typeof(NSObject), Name = "_TtC15HPDiagnosticKit10PsdrResult")]
    [DisableDefaultCtor]
    public interface PsdrResult
    {
        [Export("status")]
        bool Status { get; set; }

        [Export("object", ArgumentSemantic.Strong)]
        NSObject Object { get; set; }

        [Export("message")]
        string Message { get; set; }
    }

    /// 
    /// ReachabilityManager.h
    ///
    [BaseType(typeof(NSObject), Name = "_TtC15HPDiagnosticKit19ReachabilityManager")]
    interface ReachabilityManager
    {
        /// <summary>
        /// The trailing colon in the selector marks its one argument, ipAddress.
        /// </summary>
        [Export("hostPingableWithIpAddress:")]
        string HostPingableWithIpAddress(string ipAddress);
    }
}
