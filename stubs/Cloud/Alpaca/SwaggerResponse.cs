// Stand-in for the vendor's consent service client (IXVEVO.AlpacaService): an answer of the service, its HTTP
// status and what it returned.
namespace IXVEVO.AlpacaService
{
    public class SwaggerResponse<TResult>
    {
        public SwaggerResponse(int statusCode, TResult result)
        {
            StatusCode = statusCode;
            Result = result;
        }

        public int StatusCode { get; }

        public TResult Result { get; }
    }
}
