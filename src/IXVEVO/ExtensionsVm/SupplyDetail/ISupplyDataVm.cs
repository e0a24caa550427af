/*
 * Contract for one supply's view model: its SupplyData, a warning image stream and a letter, with
 * UpdateSupplyLevels taking new data.
 */
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using System.IO;

namespace IXVEVO.ExtensionsVm.SupplyDetail
{
    public interface ISupplyDataVm
    {
        SupplyData SupplyDataModel { get; set; }

        Stream WarningImage { get; set; }

        string Letter { get; set; }

        void UpdateSupplyLevels(SupplyData supplyData);
    }
}
