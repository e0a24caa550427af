// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a paper loaded in a stand-in printer's
// source, read from Printers.json.
namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public class MediaCollection : IMediaCollection
    {
        public string MediaSource { get; set; }

        public MediaSizeCollection Media { get; set; }

        public int MediaLeftMargin { get; set; }

        public int MediaRightMargin { get; set; }

        public int MediaTopMargin { get; set; }

        public int MediaBottomMargin { get; set; }
    }
}
