namespace Chimera.Scan.DataModel
{
    /// <summary>
    /// A page scanned or imported: its file, its size in pixels and the resolution it was scanned at.
    /// </summary>
    public class CapturedImage
    {
        public CapturedImage(string path, int width, int height, int resolution)
        {
            Path = path;
            Width = width;
            Height = height;
            Resolution = resolution;
        }

        public string Path { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Resolution { get; set; }
    }
}
