// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): where a paper jam is (NonEditORDefault: none given).
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum AlertDetailsJamLocationEnum
    {
        NonEditORDefault,
        Fuser,
        Duplex,
        DuplexTrack,
        DuplexTransferSection,
        Output,
        ManualFeed,
        BehindTonerCollectionDoor,
        PrinterBackFromConnector
    }
}
