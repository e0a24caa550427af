// Stand-in for macOS ImageCaptureCore: the paper sizes a document feeder (or flatbed) takes.
namespace ImageCaptureCore
{
    public enum ICScannerDocumentType : ulong
    {
        Default = 0,
        A4 = 1,
        USLetter = 3,
        USLegal = 4,
        FourR = 62,
        FiveR = 63
    }
}
