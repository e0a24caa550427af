using AppKit;
using CoreGraphics;
using Foundation;

namespace SmartTasks
{
    /// <summary>
    /// A Smart Task's item in the list: its title and summary, from its SmartTasksCollectionViewItemViewModel.
    /// </summary>
    [Register("SmartTasksCollectionViewItem")]
    public class SmartTasksCollectionViewItem : NSCollectionViewItem
    {
        public override void LoadView()
        {
            var item = (SmartTasksCollectionViewItemViewModel)RepresentedObject;
            View = new NSView(new CGRect(0, 0, 300, 60));
            View.AddSubview(NSTextField.CreateLabel(item.Title));
            View.AddSubview(NSTextField.CreateLabel(item.Summary));
        }
    }
}
