/*
 * Two values, PrintOn and PrintOff; PrintOn is the default value.
 */
namespace IXVEVO.SmartTasks
{
    public enum OcrConfigSmartName
    {
        PrintOn,
        PrintOff
    }
}
