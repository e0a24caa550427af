// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a paper loaded in one of a printer's
// sources (IPP media-col-ready): the source, the paper's size and its margins, in hundredths of a millimetre.
namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public interface IMediaCollection
    {
        string MediaSource { get; }

        MediaSizeCollection Media { get; }

        int MediaLeftMargin { get; }

        int MediaRightMargin { get; }

        int MediaTopMargin { get; }

        int MediaBottomMargin { get; }
    }
}
