/*
 * Holds one entry of a master list: display text, extension name, target page, command and an
 * optional payload. Its grayed-out state comes from the online status and a gray-if-offline choice
 * fixed at construction.
 */
namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class MasterItemRec : BindableBase
    {
        public string ItemDisplayText { get; set; } = string.Empty;
        public string ExtensionName { get; set; } = string.Empty;
        public PageId ExtensionPageId { get; set; }
        public bool IsGrayedOut { get; private set; }
        public IExtensionCommand Command { get; private set; }
        private readonly bool _grayIfOffline;
        public object OptionalObject { get; private set; }

        public MasterItemRec(string itemDisplayText, string extensionName, PageId pageId, IExtensionCommand command,
                bool grayIfOffline, bool isOnline, object optionalObject = null)
        {
            ItemDisplayText = itemDisplayText;
            ExtensionName = extensionName;
            ExtensionPageId = pageId;
            Command = command;
            _grayIfOffline = grayIfOffline;
            UpdateGrayedOut(isOnline);
            OptionalObject = optionalObject;
        }

        /// <summary>
        /// Can be called again when connectivity changes. It greys the entry only when offline and
        /// graying is enabled: isOnline false with grayIfOffline true gives true, and every other
        /// pair gives false. It notifies IsGrayedOut on every call.
        /// </summary>
        public void UpdateGrayedOut(bool isOnline)
        {
            IsGrayedOut = !isOnline && _grayIfOffline;
            OnPropertyChanged("IsGrayedOut");
        }
    }
}
