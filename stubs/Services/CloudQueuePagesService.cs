// Stand-in server for the vendor's web services: the cloud queue's pages under the HPC3 gateway (the
// Print Anywhere printers and the private pickup job queue), plain HTML pages as the portal's.
using System.Net;

namespace StandInServices
{
    public class CloudQueuePagesService : StandInService
    {
        public override string Prefix => "/hpc3/gateway/";

        public override void Handle(HttpListenerRequest request, HttpListenerResponse response, string path)
        {
            PortalPagesService.WritePage(request, response, path);
        }
    }
}
