// Stand-in for the vendor's print driver library (IXVEVO.HPDrLib): a print task of the driver (no members used).
namespace IXVEVO.HPDrLib
{
    public class PrintBasicTaskHandle
    {
    }
}
