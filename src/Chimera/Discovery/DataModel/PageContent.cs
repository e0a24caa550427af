/*
 * Tells apart document page content from photo page content.
 */
namespace Chimera.Discovery.DataModel
{
    public enum PageContent
    {
        Document,
        Photo
    }
}
