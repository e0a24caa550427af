// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the user's answer to the printer's ink subscription offer.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum InstantInkOfferStatusEnum
    {
        NotOffered,
        Accepted,
        Declined
    }
}
