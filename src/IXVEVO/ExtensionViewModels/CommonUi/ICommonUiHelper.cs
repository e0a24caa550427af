/*
 * Supplies image streams, one chosen by a supply status and one by an Asset value.
 */
using System.IO;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;


namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public interface ICommonUiHelper
    {       
        Stream GetSupplyWarningAsset(StatusType state);

        Stream GetGraphicAsset(Asset asset);
    }
}
