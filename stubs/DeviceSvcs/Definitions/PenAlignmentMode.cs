// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): how the printer aligns its print heads.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum PenAlignmentMode
    {
        NotSupported,
        Auto,
        SemiAuto,
        Manual,
        ColorOnly
    }
}
