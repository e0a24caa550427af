// Stand-in for the vendor's Mosaic web service client (swagger): made over the program's HTTP provider.
namespace IXVEVO.Jarvis.Http
{
    public class MosaicSwaggerClient
    {
        public MosaicSwaggerClient(IHttpProvider httpProvider)
        {
            HttpProvider = httpProvider;
        }

        public IHttpProvider HttpProvider { get; }
    }
}
