// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the kind of consumable an alert is about.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public enum AlertDetailsConsumableTypeEnum
    {
        Cartridge,
        Drum,
        ImageDrum,
        Ink,
        InkCartridge,
        InkTank,
        PrintCartridge,
        PrintCollectionUnit,
        Rechargeable_Toner,
        TonerCartridge,
        WAI
    }
}
