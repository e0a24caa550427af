// Stand-in for the vendor's vault web service client (swagger): the signed-in user's objects, stored by
// class in StandInSmartTasksCloud; read a page at a time, created, updated and deleted by id.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Jarvis.Http;
using IXVEVO.OMP;
using Newtonsoft.Json.Linq;

namespace IXVEVO.SmartTasks
{
    public class VaultSwaggerClient
    {
        public VaultSwaggerClient(IHttpProvider httpProvider)
        {
            Client = httpProvider;
        }

        public IHttpProvider Client { get; }

        /// <summary>
        /// Client and Timeout are never read and BaseUrl only builds the Next link: every call
        /// works on StandInSmartTasksCloud in memory, where the generated client sends each request
        /// to BaseUrl through the HTTP provider.
        /// </summary>
        public string BaseUrl { get; set; }

        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// The objects of the class from offset on, oldest first, at most limit of them; a Next link
        /// where more follow. The stand-in takes no other filters.
        /// </summary>
        public Task<SwaggerResponse<VaultDataList>> GetVaultObjectsByClassUsingGETAsync(string className, string appDomain, string createdAfter, int? limit, string modifiedAfter, int? offset, string orderBy, string fields, string filter)
        {
            return Task.FromResult(StandInSmartTasksCloud.Read(null, user =>
            {
                var all = user.Vault.Where(v => v.__class == className).ToList();
                var page = all.Skip(offset ?? 0).Take(limit ?? all.Count).Select(Copy).ToList();
                var more = (offset ?? 0) + page.Count < all.Count;
                var links = more ? new[] { new VaultLink { Rel = VaultLinkRel.Next, Href = $"{BaseUrl}?offset={(offset ?? 0) + page.Count}" } }.ToList() : new System.Collections.Generic.List<VaultLink>();
                return new SwaggerResponse<VaultDataList>(200, new VaultDataList { __items = page, __links = links });
            }));
        }

        public Task<SwaggerResponse<VaultData>> CreateVaultDataUsingPOSTAsync(VaultDataCreatable item)
        {
            var data = new VaultData { __id = Guid.NewGuid().ToString("N"), __class = item.__class, __created = DateTime.UtcNow, __item = JObject.FromObject(item.__item) };
            StandInSmartTasksCloud.Update(null, user => user.Vault.Add(data));
            return Task.FromResult(new SwaggerResponse<VaultData>(200, Copy(data)));
        }

        public Task<SwaggerResponse<VaultData>> UpdateVaultDataUsingPOSTAsync(string id, VaultDataCreatable item)
        {
            VaultData data = null;
            StandInSmartTasksCloud.Update(null, user =>
            {
                data = user.Vault.FirstOrDefault(v => v.__id == id) ?? throw new ApiException("Not found", 404);
                data.__item = JObject.FromObject(item.__item);
            });
            return Task.FromResult(new SwaggerResponse<VaultData>(200, Copy(data)));
        }

        public Task<SwaggerResponse<object>> DeleteVaultDataByIdUsingDELETEAsync(string id)
        {
            StandInSmartTasksCloud.Update(null, user =>
            {
                if (user.Vault.RemoveAll(v => v.__id == id) == 0)
                {
                    throw new ApiException("Not found", 404);
                }
            });
            return Task.FromResult(new SwaggerResponse<object>(200, null));
        }

        private static VaultData Copy(VaultData data)
        {
            return new VaultData { __id = data.__id, __class = data.__class, __created = data.__created, __item = ((JObject)data.__item).DeepClone() };
        }
    }
}
