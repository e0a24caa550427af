/*
 * Builds the help menu once, at construction: for each page in a fixed list it makes a HelpItem
 * whose title and subtitle come from the help content resource instance. HelpItems then holds one
 * entry per listed page, in list order.
 */
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using HPResourceInstance.Abstractions;
using System.Collections.Generic;
using System.Text;

namespace IXVEVO.ExtensionsVm.HelpContent
{
    public class HelpContentViewModel : BindableBase
    {
        private IResourceInstance _resourceInstance = null;
        private List<HelpItem> _helpItems;
        private readonly List<PageId> _pageList;
        #region VM PROPERTIES

        public List<HelpItem> HelpItems
        {
            get
            {
                return _helpItems;

            }
            set
            {
                // Plain assignment rather than SetProperty, so replacing the list raises no change
                // notification.
                _helpItems = value;
            }
        }



        #endregion VM PROPERTIES

        public HelpContentViewModel() : base(PageId.HelpContentGroupPage, PageId.None)
        {
            // The order here becomes the display order of HelpItems.
            _pageList = new List<PageId>
            {
                PageId.AboutApp,
                PageId.SelectNewPrinter,
                PageId.PrintFromApp,
                PageId.ScanFromPrinter,
                PageId.ScanHelp
            };

            _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.HelpContent);
            // Runs only after _resourceInstance is assigned, since Initialize reads every string
            // from it.
            Initialize();

        }

        private void Initialize()
        { 
      

            HelpItems = new List<HelpItem>();

            foreach (PageId page in _pageList)
            {
                // Keys are the enum name plus a suffix, e.g. PageId.ScanHelp reads
                // "ScanHelp_Title/Text" and "ScanHelp_SubTitle/Text".
                HelpItem item = new HelpItem { Title = _resourceInstance.GetString(page.ToString() + "_Title/Text"), SubTitle = _resourceInstance.GetString(page.ToString() + "_SubTitle/Text"), PageName = page };
                HelpItems.Add(item);
            }
         

        }
    }
    public class HelpItem
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public PageId PageName { get; set; }

    }

}
