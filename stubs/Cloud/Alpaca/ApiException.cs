// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): a request the service refused, with
// the HTTP status it answered.
using System;

namespace IXVEVO.AlpacaService
{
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
