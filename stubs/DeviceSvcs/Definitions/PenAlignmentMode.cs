// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): how a printer aligns its print heads: by itself, through a page the user scans, or from patterns the user picks.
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
