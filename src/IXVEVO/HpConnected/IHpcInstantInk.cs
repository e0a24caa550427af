/*
 * Defines Instant Ink service calls: an async plan price in cents, a dashboard fetch, a lookup of
 * a cloud printer id from a serial number within a printers list string, and builders of related
 * web page URIs.
 */
using System.Threading.Tasks;
using IXVEVO.Jarvis.Storage.Credentials;

namespace IXVEVO.HpConnected
{
    public interface IHpcInstantInk
    {
        Task<int> GetLeastCostPlanPriceInCents(string region = null, UserCredential user = null);
        Task<string> GetInstantInkDashboard(System.Collections.Generic.KeyValuePair<string, string> auth);
        string GetCloudPrinterId(string serialNumber, string printersList);
        string GetLearnMoreUri(string baseInstantInkUri, bool isPrompt, bool triggeredByInstantInkTile = true);
        string GetEnrollmentWebpageUri(string baseInstantInkUri);
        string GetDisclaimersUri();
        string GetPromotionUri(bool isPromotion);
    }
}
