// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the colour a supply is labelled with.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum ConsumableLableCodesEnum
    {
        Black,
        Cyan,
        CyanMagentaYellow,
        Magenta,
        PhotoBlack,
        Yellow
    }
}
