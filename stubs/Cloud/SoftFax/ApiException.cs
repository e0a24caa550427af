// Stand-in for the vendor's fax service client (HP.SoftFax): the service answered with an error status.
using System;

namespace HP.SoftFax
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
