using System.Collections.Generic;
using System.Linq;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.DeviceSvcs.Ledm;

namespace IXVEVO.ExtensionsVm.ActionCenter.Ui
{
    /// <summary>
    /// One row of the Action Center: an alert's title, texts and buttons, taken from its IORef's
    /// record, with the answers the printer takes as buttons too. The program has no severity icons.
    /// </summary>
    public class ActionViewRec : BindableBase
    {
        /// <summary>
        /// Bits of DisplayFlags.
        /// </summary>
        public enum UserViewUpdatesEnum : uint
        {
            None = 0,
            ShowAsSelected = 1,
            ViewedByUser = 2
        }

        /// <summary>
        /// The element each button bit of an IORef record stands for.
        /// </summary>
        private static readonly Dictionary<uint, string> ButtonElements = new Dictionary<uint, string>
        {
            { IORefRec.eOKBtn, ActionCenterElement.idOK },
            { IORefRec.eYesBtn, ActionCenterElement.idYes },
            { IORefRec.eNoBtn, ActionCenterElement.idNo },
            { IORefRec.eEstInkLevelsBtn, ActionCenterElement.idEstInkLevels },
            { IORefRec.eAlignBtn, ActionCenterElement.idAlignCartridges },
            { IORefRec.eShopForSuppliesBtn, ActionCenterElement.idShopForSupplies },
            { IORefRec.eBuyNowBtn, ActionCenterElement.idBuyNow },
            { IORefRec.eGetSuppliesBtn, ActionCenterElement.idGetSupplies },
            { IORefRec.eViewInformationBtn, ActionCenterElement.idViewInformation },
            { IORefRec.eHelpBtn, ActionCenterElement.idHelp }
        };

        private static readonly Dictionary<UserAction, uint> UserActionButtons = new Dictionary<UserAction, uint>
        {
            { UserAction.Ok, IORefRec.eOKBtn },
            { UserAction.Yes, IORefRec.eYesBtn },
            { UserAction.No, IORefRec.eNoBtn }
        };

        private uint _displayFlags;
        private bool _expandedView;
        private string _cartridgeListText = string.Empty;
        private string _testDisplay = string.Empty;

        public ActionViewRec()
        {
            Buttons = new List<string>();
            LinksPresent = new List<string>();
            FullText = new List<string>();
        }

        public ActionViewRec(uint ioRef, uint xrefID, ICommonUiHelper commonUiHelper, IResourceInstance resourceInstance, AlertSeverity severity, uint priority, List<UserAction> userActions)
            : this()
        {
            var record = new IORefRec((int)ioRef);
            IORef = ioRef;
            XrefID = xrefID;
            AlertIDString = record.AlertIDString();
            Title = GetString(resourceInstance, record.titleTextResID);
            Summary = string.Join(" ", record.summaryTextResIDs.Select(r => GetString(resourceInstance, r.resID)));
            FullText = record.fullTextResIDs.Select(r => GetString(resourceInstance, r.resID)).ToList();
            LinksPresent = record.fullTextResIDs.Concat(record.summaryTextResIDs).Where(r => r.linkID != null).Select(r => r.linkID).ToList();
            var buttons = (userActions ?? new List<UserAction>()).Where(UserActionButtons.ContainsKey).Aggregate(record.buttons, (bits, action) => bits | UserActionButtons[action]);
            Buttons = ButtonElements.Where(b => (buttons & b.Key) != 0).Select(b => b.Value).ToList();
            Buttons.Add(ActionCenterElement.idDelete);
        }

        public uint IORef { get; private set; }

        /// <summary>
        /// The ID of the storage entry the row shows.
        /// </summary>
        public uint XrefID { get; private set; }

        /// <summary>
        /// The alert's name without its prefix.
        /// </summary>
        public string AlertIDString { get; private set; }

        public string Title { get; private set; }

        public string Summary { get; private set; }

        /// <summary>
        /// The paragraphs shown when the row is expanded.
        /// </summary>
        public List<string> FullText { get; private set; }

        /// <summary>
        /// The elements of the links in the texts.
        /// </summary>
        public List<string> LinksPresent { get; private set; }

        /// <summary>
        /// The elements of the row's buttons, Delete last.
        /// </summary>
        public List<string> Buttons { get; private set; }

        public bool HasBuyNowBtn => Buttons.Contains(ActionCenterElement.idBuyNow);

        public bool HasGetSuppliesBtn => Buttons.Contains(ActionCenterElement.idGetSupplies);

        public bool HasShopForSuppliesBtn => Buttons.Contains(ActionCenterElement.idShopForSupplies);

        /// <summary>
        /// UserViewUpdatesEnum bits.
        /// </summary>
        public uint DisplayFlags
        {
            get { return _displayFlags; }
            set { SetProperty(ref _displayFlags, value); }
        }

        public bool ExpandedView
        {
            get { return _expandedView; }
            set { SetProperty(ref _expandedView, value); }
        }

        /// <summary>
        /// The supplies the alert is about, comma separated.
        /// </summary>
        public string CartridgeListText
        {
            get { return _cartridgeListText; }
            set { SetProperty(ref _cartridgeListText, value); }
        }

        /// <summary>
        /// The IORef as shown in test mode; empty otherwise.
        /// </summary>
        public string TestDisplay
        {
            get { return _testDisplay; }
            set { SetProperty(ref _testDisplay, value); }
        }

        private static string GetString(IResourceInstance resourceInstance, string resID)
        {
            return string.IsNullOrEmpty(resID) ? string.Empty : resourceInstance?.GetString(resID) ?? resID;
        }
    }
}
