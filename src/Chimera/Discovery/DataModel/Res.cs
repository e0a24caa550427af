namespace Chimera.Discovery.DataModel
{
    /// <summary>
    /// A resolution, dots per inch across and down.
    /// </summary>
    public class Res
    {
        public int x { get; set; }

        public int y { get; set; }
    }
}
