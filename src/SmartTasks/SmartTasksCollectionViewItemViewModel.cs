using System.Linq;
using Foundation;
using IXVEVO.ExtensionsVm.SmartTasks;

namespace SmartTasks
{
    /// <summary>
    /// A Smart Task in the list: its title and what it does.
    /// </summary>
    public class SmartTasksCollectionViewItemViewModel : NSObject
    {
        public SmartTasksCollectionViewItemViewModel(ShortcutViewModel shortcut)
        {
            Shortcut = shortcut;
        }

        public ShortcutViewModel Shortcut { get; }

        [Export("Title")]
        public string Title => Shortcut.Title;

        /// <summary>
        /// The destinations summed up, e.g. "Print: 1 copy, Color, Off; Email: ann@example.com".
        /// </summary>
        [Export("Summary")]
        public string Summary => string.Join("; ", new[] { Shortcut.PrintString, Shortcut.EmailString, Shortcut.SaveToString }.Where(s => !string.IsNullOrEmpty(s)));
    }
}
