// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the colour code of a supply.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum SupplyCodes
    {
        BLACK,
        CYAN,
        MAGENTA,
        YELLOW,
        TRICOLOR,
        PHOTO,
        GRAY,
        MATTE_BLACK,
        CHROMATIC_RED,
        CHROMATIC_GREEN,
        CHROMATIC_BLUE
    }
}
