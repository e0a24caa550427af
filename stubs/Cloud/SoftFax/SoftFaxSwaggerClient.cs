// Stand-in for the vendor's fax service client (HP.SoftFax): calls the fax service at BaseUrl (the stand-in
// server's soft-fax service) through the app's HTTP provider: a session for the fax page (its address in
// the answer's Location), an upload id for a signed-in user's token, and the files of an upload, sent with
// that token. An error status comes as an ApiException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Http;
using Newtonsoft.Json;

namespace HP.SoftFax
{
    public class SoftFaxSwaggerClient
    {
        public SoftFaxSwaggerClient(IHttpProvider client)
        {
            Client = client;
        }

        public IHttpProvider Client { get; }

        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        public Task<SwaggerResponse<object>> CreateSessionUsingPOSTAsync(Session body)
        {
            return PostAsync<object>("sessions", Json(body));
        }

        public Task<SwaggerResponse<Session>> CreateUploadIdUsingPOSTAsync(Token body)
        {
            return PostAsync<Session>("uploads", Json(body));
        }

        public async Task<SwaggerResponse<object>> StartUploadUsingPOSTAsync(string authorization, string uploadId, FileParameter file)
        {
            var bytes = new MemoryStream();
            await file.Data.CopyToAsync(bytes);
            var content = Client.CreateContent(bytes.ToArray());
            content.ContentTypeHeader = file.MimeType;
            Client.AuthorizationHeader = new KeyValuePair<string, string>("Bearer", authorization);
            return await PostAsync<object>($"uploads/{Uri.EscapeDataString(uploadId)}/files?name={Uri.EscapeDataString(file.FileName)}", content);
        }

        private IHttpContent Json(object body)
        {
            var content = Client.CreateContent(JsonConvert.SerializeObject(body));
            content.ContentTypeHeader = "application/json";
            return content;
        }

        private async Task<SwaggerResponse<T>> PostAsync<T>(string resource, IHttpContent content)
        {
            using (content)
            using (var response = await Client.PostAsync(new Uri(BaseUrl.TrimEnd('/') + "/" + resource), content, CancellationToken.None, Timeout))
            {
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new ApiException($"The fax service answered {(int)response.StatusCode}: {body}", (int)response.StatusCode);
                }
                return new SwaggerResponse<T>((int)response.StatusCode, response.Headers, string.IsNullOrEmpty(body) ? default(T) : JsonConvert.DeserializeObject<T>(body));
            }
        }
    }
}
