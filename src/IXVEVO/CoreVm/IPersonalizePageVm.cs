/*
 * Declares tile and supply-outline enums and a page contract whose tiles load and save
 * asynchronously.
 */
using System.Threading.Tasks;

namespace IXVEVO.CoreVm
{
    public enum MnsTileType
    {
        GetSupplies,
        InstantInk,
        PrintPlans
    }

    public enum SupplyStatusOutlineEnum
    {
        None,
        Warning,
        Error
    }

    public interface IPersonalizePageVm
    {
        Task LoadTiles();
        Task SaveTiles();
    }
}
