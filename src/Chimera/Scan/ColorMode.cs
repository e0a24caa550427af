/*
 * Scan colour choice: either colour or black and white.
 */
namespace Chimera.Scan
{
    public enum ColorMode
    {
        Color,
        BlackAndWhite
    }
}
