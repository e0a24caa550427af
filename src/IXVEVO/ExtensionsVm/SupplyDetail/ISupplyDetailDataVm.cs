/*
 * Extends the supply view model with details for a supply page: state, name and type, ink
 * subscription and supported-ink images, outline, recharge count, and whether it belongs to a
 * tri-color set.
 */
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.CoreVm;
using System.IO;

namespace IXVEVO.ExtensionsVm.SupplyDetail
{
    public interface ISupplyDetailDataVm : ISupplyDataVm
    {
        StatusType SupplyState { get; set; }

        string SupplyName { get; set; }

        string SupplyType { get; set; }

        bool IsInstantInk { get; set; }

        bool ShowSupportedInks { get; set; }

        Stream InstantInkAsset { get; set; }

        Stream SupportedInkAsset { get; set; }

        bool ShowInstalledInk { get; set; }

        SupplyStatusOutlineEnum SupplyOutline { get; set; }

        int NumRechargesAllowed { get; set; }

        bool IsPartOfTriColorSet { get; set; }
    }
}
