/*
 * A display's width and height as plain settable integers.
 */
namespace IXVEVO.Jarvis.SysUtils
{
    public class DisplaySize
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
