/*
 * A link, with its relation and its target reference.
 */
namespace IXVEVO.OMP
{
    public class VaultLink
    {
        public VaultLinkRel Rel { get; set; }

        public string Href { get; set; }
    }
}
