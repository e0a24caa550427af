/*
 * Defines async registration of a usage tracking background task, optionally with a freshness
 * time, plus unregistration and registration update checks.
 */
using System.Threading.Tasks;

namespace IXVEVO.UsageTracking.Abstractions
{
	public interface IUtBackgroundTaskBuilder
    {
		Task<bool> RegisterAsync();
		Task<bool> RegisterAsync(uint freshnessTime);

		Task UnregisterAsync();

		Task CheckForUtRegistrationUpdateAsync();
		Task CheckForUtRegistrationOverrideAsync();
    }
}
