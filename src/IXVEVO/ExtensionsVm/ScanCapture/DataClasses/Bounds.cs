namespace IXVEVO.ExtensionsVm.ScanCapture.DataClasses
{
    /// <summary>
    /// A rectangle of an image in pixels, from its bottom left; empty when it has no width or height.
    /// </summary>
    public class Bounds
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
