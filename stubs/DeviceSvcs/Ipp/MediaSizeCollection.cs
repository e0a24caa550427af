// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a paper size (IPP media-size), in
// hundredths of a millimetre.
namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public class MediaSizeCollection
    {
        public uint xDim { get; set; }

        public uint yDim { get; set; }
    }
}
