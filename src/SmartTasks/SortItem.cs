using IXVEVO.ExtensionViewModels.CommonUi;

namespace SmartTasks
{
    /// <summary>
    /// A way to sort the Smart Tasks: its title and the view model's command that sorts so.
    /// </summary>
    public class SortItem
    {
        public SortItem(string title, BindableCommand command)
        {
            Title = title;
            Command = command;
        }

        public string Title { get; }

        public BindableCommand Command { get; }
    }
}
