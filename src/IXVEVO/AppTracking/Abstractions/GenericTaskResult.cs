/*
 * Task outcomes; error is zero, so an unset result reads as error.
 */
namespace IXVEVO.AppTracking.Abstractions
{
    public enum GenericTaskResult
    {
        error,
        success,
        error_Canceled,
        error_Skipped,
        error_NoRecentLoggedInCredential,
        error_NotFound,
        unknown
    }
}
