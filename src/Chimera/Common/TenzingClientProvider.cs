/*
 * Holds one process-wide ITenzingClient, creating a DefaultTenzingClientProvider on first read
 * unless a caller has already assigned one through the setter.
 */
using Chimera.BackendServices.Tenzing;
using Chimera.Common;
using IXVEVO.Jarvis.Logger;

namespace Chimera.Common
{
    public class TenzingClientProvider
    {
        /// <summary>
        /// Singleton Instance of <see cref="ITenzingClient"/>
        /// </summary>
        private static ITenzingClient _instance;
        public static ITenzingClient Instance
        { get
            {
                if (_instance == null)
                {
                    _instance = new DefaultTenzingClientProvider();
                }
                return _instance;
            }
            // Assigning null makes the next read create a fresh default instance.
            set { _instance = value; }
        }

    }
}
