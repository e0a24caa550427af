/*
 * Chooses which support links a page shows for the selected language. UpdateLinksPerLanguage maps
 * a language code to a support forum address and a forum visibility flag. It then lets the virtual
 * agent view model decide whether the virtual agent link appears. The three bindable properties
 * raise change notifications through SetProperty, so a bound view updates on each run. The method
 * may be called repeatedly and clears both flags first, but the forum address changes only in
 * branches that assign one.
 */
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.Abstractions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using System.Globalization;

namespace IXVEVO.ExtensionsVm.PsDrSoftwareVm
{
    public class PsDrLinksVm : BindableBase
    {
        /// <summary>
        /// Optional: every use goes through a null-conditional call, so a null logger only turns
        /// logging off.
        /// </summary>
        private ILogHelper _logger;
        /// <summary>
        /// Used without a null check in UpdateLinksPerLanguage, so that method needs a non-null
        /// instance.
        /// </summary>
        private IVirtualAgentVm _virtualAgentVm;
        /// <summary>
        /// Forum addresses chosen by language code; the English one is also the fallback for any
        /// code without its own case.
        /// </summary>
        private const string SUPPORTFORUM_LINK_FROM_VA_EN = "http://www.vendor.example/supportcommunity";
        private const string SUPPORTFORUM_LINK_FROM_VA_ES = "http://www.vendor.example/foro";
        private const string SUPPORTFORUM_LINK_FROM_VA_PT = "http://www.vendor-br.example/forum";        
        private const string SUPPORTFORUM_LINK_FROM_VA_DE = "http://www.vendor.example/de/supportforum";
        private const string SUPPORTFORUM_LINK_FROM_VA_FR = "http://www.vendor.example/fr/assistance/forum";
        private const string SUPPORTFORUM_LINK_FROM_VA_CN = "http://www.vendor-cn.example/community";
        private const string SUPPORTFORUM_LINK_FROM_VA_KO = "http://www.vendor-kr.example/community";

        private bool _showVirtualAgentLink;
        public bool ShowVirtualAgentLink
        {
            get
            {
                return _showVirtualAgentLink;
            }
            set
            {
                SetProperty(ref _showVirtualAgentLink, value);
            }
        }

        private bool _showSupportForumLink;
        public bool ShowSupportForumLink
        {
            get
            {
                return _showSupportForumLink;
            }

            set
            {
                SetProperty(ref _showSupportForumLink, value);
            }
        }

        private string _hpSupportForumLinkUri;
        public string HPSupportForumLinkUri
        {
            get
            {
                return _hpSupportForumLinkUri;
            }
            set
            {
                SetProperty(ref _hpSupportForumLinkUri, value);
            }
        }

        public PsDrLinksVm(IVirtualAgentVm virtualAgentVm, ILogHelper logger)
        {
            _virtualAgentVm = virtualAgentVm;
            _logger = logger;
        }

        public void UpdateLinksPerLanguage(ISystemInfo systemInfo, string langCode)
        {
            _logger?.LogEnter();
            ShowVirtualAgentLink = false; // cleaning the flags because this method can be called more than once (when the users choose another language)
            ShowSupportForumLink = false;
            // Matching is exact and case-sensitive, so a code such as "EN" or "en-US" falls to the
            // default branch and gets the English forum.
            switch (langCode)
            {
                // Virtual Agent specific for some languages.
                case "en":
                    HPSupportForumLinkUri = SUPPORTFORUM_LINK_FROM_VA_EN;
                    ShowSupportForumLink = true;
                    ShowVirtualAgentLink = true;
                    break;
                case "es":
                    HPSupportForumLinkUri = SUPPORTFORUM_LINK_FROM_VA_ES;
                    ShowSupportForumLink = true;
                    break;
                case "pt":
                    HPSupportForumLinkUri = SUPPORTFORUM_LINK_FROM_VA_PT;
                    ShowSupportForumLink = true;
                    break;
                case "zh":
                    // For "zh" the forum is shown only when CurrentCulture, the formatting culture
                    // rather than the UI culture, is zh-Hans or zh-CN. Otherwise
                    // ShowSupportForumLink stays false and HPSupportForumLinkUri keeps whatever
                    // address an earlier call left.
                    if (CultureInfo.CurrentCulture.Name == "zh-Hans" ||
                       CultureInfo.CurrentCulture.Name == "zh-CN")
                    {
                        HPSupportForumLinkUri = SUPPORTFORUM_LINK_FROM_VA_CN;
                        ShowSupportForumLink = true;
                    }
                    break;
                default:
                    HPSupportForumLinkUri = SUPPORTFORUM_LINK_FROM_VA_EN;
                    ShowVirtualAgentLink = false;
                    ShowSupportForumLink = true;
                    break;
            }
            // Runs after the switch for every code, so the final visibility of the virtual agent
            // link comes from chatbot support for this system, and the value the switch assigned
            // is replaced.
            ShowVirtualAgentLink = _virtualAgentVm.IsChatbotSupported(systemInfo);

            _logger?.LogExit($"ret CurrentLanguage:{systemInfo?.GetCurrentLanguage()} CurrentCulture.Name:{CultureInfo.CurrentCulture.Name} SupportForum:{HPSupportForumLinkUri} ShowVirtualAgentLink:{ShowVirtualAgentLink} ShowSupportForumLink:{ShowSupportForumLink}");
        }
    }
}
