namespace IXVEVO.Jarvis.Http
{
    /// <summary>
    /// A web service's answer: its HTTP status and what it sent.
    /// </summary>
    public class SwaggerResponse<T>
    {
        public SwaggerResponse(int statusCode, T result)
        {
            StatusCode = statusCode;
            Result = result;
        }

        public int StatusCode { get; }

        public T Result { get; }
    }
}
