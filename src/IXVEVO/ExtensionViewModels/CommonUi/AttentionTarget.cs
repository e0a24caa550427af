/*
 * The values are distinct powers of two, so targets can be OR-ed into one mask; for example, Print
 * | Supply = 17.
 */
namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public enum AttentionTarget
    {
        Print = 1,
        SmartTasks = 2,
        SoftFax = 4,
        Account = 8,
        Supply = 16
    }
}
