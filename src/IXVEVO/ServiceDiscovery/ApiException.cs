using System;

namespace IXVEVO.ServiceDiscovery
{
    /// <summary>
    /// The service discovery answered with an error status.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message, int statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
