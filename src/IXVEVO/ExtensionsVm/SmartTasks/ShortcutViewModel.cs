using System;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.SmartTasks;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
    /// <summary>
    /// A saved Smart Task as the list shows it: its title, destinations and file handling, and the
    /// texts that sum up each destination.
    /// </summary>
    public class ShortcutViewModel : BindableBase
    {
        private readonly IResourceInstance _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks);
        private string _title;
        private string _printString;
        private string _emailString;
        private string _saveToString;

        /// <summary>
        /// A new Smart Task (shortcut null) has no destination selected; a saved one gets its values
        /// from the vault item read.
        /// </summary>
        public ShortcutViewModel(SmartTasksMainViewModel stmainVm, Shortcut shortcut)
        {
            Title = shortcut?.Title;
            Uuid = shortcut?.Id;
            Destinations = new DestinationViewModel(_resourceInstance, stmainVm);
            DocumentHandling = new DocumentFileHandling { NonOcrOutputFileType = SmartTaskFileType.PDF };
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string BaseFileName { get; set; }

        public string Uuid { get; set; }

        public string VaultItemId { get; set; }

        public DateTime? CreatedAt { get; set; }

        public DestinationViewModel Destinations { get; set; }

        public DocumentFileHandling DocumentHandling { get; set; }

        public string PrintString
        {
            get => _printString;
            set => SetProperty(ref _printString, value);
        }

        public string EmailString
        {
            get => _emailString;
            set => SetProperty(ref _emailString, value);
        }

        public string SaveToString
        {
            get => _saveToString;
            set => SetProperty(ref _saveToString, value);
        }

        /// <summary>
        /// Sums up each selected destination, e.g. "Print: 2 copies, Color, Off"; an unselected one
        /// has none.
        /// </summary>
        public void GenerateDestinationStrings(string colorText, string duplexText)
        {
            var print = Destinations.Print;
            PrintString = !print.IsSelected ? null : $"{_resourceInstance.GetString("DestinationList_Print")}: " +
                $"{string.Format(_resourceInstance.GetString(print.Copies == "1" ? "PrintCopy" : "PrintCopies"), print.Copies)}, {colorText}, {duplexText}";
            EmailString = !Destinations.Email.IsSelected ? null : $"{_resourceInstance.GetString("DestinationList_Email")}: {string.Join(", ", Destinations.Email.Recipients)}";
            SaveToString = !Destinations.SaveTo.IsSelected ? null : $"{_resourceInstance.GetString("DestinationList_SaveTo")}: {Destinations.SaveTo.DisplayName}";
        }

        public override string ToString()
        {
            return $"shortcut \"{Title}\" uuid:{Uuid} vault:{VaultItemId}";
        }
    }
}
