/*
 * Pairs welcome text with an image string, without change notification.
 */
namespace IXVEVO.ExtensionsVm.SmartTasks
{
    public class WelcomeFlipViewItem
    {
        public string WelcomeText { get; set; }
        public string Image { get; set; }
    }
}
