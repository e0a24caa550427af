/*
 * Defines usage upload helpers: per-device upload timing and last page count, uploading key/value
 * data to a named queue, hashing a message, and disposal.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.UsageTracking.Abstractions
{
	public interface IUsageTrackerHelper
    {
		Task<bool> IsTimeToUpload(string deviceId);
		Task<string> GetLastPageCount(string deviceId);
		Task UploadUsageData(IDictionary<string, string> kvps, string queueName, string deviceId, string devicePageCount);
		string ComputeHash(string strMsg);
        void Dispose();
    }
}
