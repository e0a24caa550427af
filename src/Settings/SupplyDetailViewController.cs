/*
 * Mirrors a supply view model onto a fixed set of controls: a table of one-line supply summaries,
 * a title, an error title and message, Refresh, manage-settings and promotion buttons, and an
 * offers count. Every control's text and visibility is recomputed in one place, Update. Update
 * runs when the view is built, each time the view is about to appear, and on every property change
 * the view model raises while the page is on screen. The handler is attached in ViewWillAppear and
 * detached in ViewDidDisappear, so a page that is not showing does not react.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.SupplyDetail;

namespace Settings
{
    /// <summary>
    /// Supply status: the printer's supplies with their levels and states, or why none can be shown;
    /// the replenishment settings where the printer is enrolled, the ink subscription offer and the
    /// printer's offers where there are any; Refresh reads the supplies again.
    /// </summary>
    public class SupplyDetailViewController : BaseViewController
    {
        private readonly SupplyDetailViewModel _vm;
        private readonly NSTableView _supplies = new NSTableView { Identifier = "Supplies" };
        private readonly NSTextField _title = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _errorTitle = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _unavailable = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _offers = NSTextField.CreateLabel(string.Empty);
        private NSButton _manage;
        private NSButton _instantInk;

        public SupplyDetailViewController(SupplyDetailViewModel vm)
        {
            _vm = vm;
            Name = ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("SupplyDetailExtDisplayNameId");
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            // The source is given a function rather than a list, so each ReloadData in Update
            // reads SupplyData again. Each row joins name, type, the letter in brackets, the level
            // with a percent sign and the state; a level of 40 shows as 40%.
            _supplies.DataSource = new Gotham_Mac.ListTableSource(() => _vm.SupplyData.Select(s => $"{s.SupplyName} {s.SupplyType} [{s.Letter}] {s.SupplyDataModel.SupplyLevel}% {s.SupplyState}").ToList());
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 800, 600));
            _title.Identifier = "SupplyTypeTitle";
            _errorTitle.Identifier = "ErrorTitle";
            _unavailable.Identifier = "SuppliesUnavailableMessage";
            _offers.Identifier = "VirtualAlertsPromoCount";
            View.AddSubview(_title);
            View.AddSubview(_supplies);
            View.AddSubview(_errorTitle);
            View.AddSubview(_unavailable);
            // Runs the view model's update command with no parameter. New supplies appear only
            // once the view model raises a property change, which runs Update and reloads the
            // table.
            View.AddSubview(NSButton.CreateButton(ResourceModule.GetRegisteredInstance(ResourceModuleId.CommonText).GetString("RefreshBtn.Label"), () => _vm.UpdateDeviceSuppliesCommand.Execute(null)));
            _manage = NSButton.CreateButton(ResourceModule.GetRegisteredInstance(ResourceModuleId.SupplyDetail).GetString("SupplyDetail_ManageSupplies"), () => NSWorkspace.SharedWorkspace.OpenUrl(new NSUrl(_vm.AutoReplenishSettingsUrl)));
            _manage.Identifier = "AutoReplenishSettings";
            View.AddSubview(_manage);
            // Passes the launcher from _sysUtils, so the view model opens the promotion link
            // itself.
            _instantInk = NSButton.CreateButton(ResourceModule.GetRegisteredInstance(ResourceModuleId.Default).GetString("HP_INSTANT_INK"), () => _vm.PromotionLinkNavigation(_sysUtils.Launcher));
            _instantInk.Identifier = "InstantInkPromo";
            View.AddSubview(_instantInk);
            View.AddSubview(_offers);
            // Update reads _manage and _instantInk, so it has to stay after both are created
            // above.
            Update();
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            _vm.PropertyChanged += Vm_PropertyChanged;
            // Runs on every appearance to pick up changes made while no handler was attached.
            Update();
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            _title.StringValue = _vm.SupplyTypeTitleString ?? string.Empty;
            _supplies.Hidden = !_vm.SuppliesAvailable;
            _supplies.ReloadData();
            _errorTitle.StringValue = _vm.ErrorTitle ?? string.Empty;
            _unavailable.StringValue = _vm.SuppliesUnavailableMessage ?? string.Empty;
            // The error title and message show or hide together. They show only when supplies are
            // unavailable and no data is still awaited. While waiting with no supplies, the table
            // and both error labels are hidden.
            _errorTitle.Hidden = _unavailable.Hidden = _vm.SuppliesAvailable || _vm.WaitingForData;
            _manage.Hidden = !_vm.ShowAutoReplenishSettingsButton;
            _instantInk.Hidden = !_vm.EnableInstantInkPromo;
            // The count is written even while the label is hidden, so it is already current when
            // ShowVirtualAlertsPromoButton turns on.
            _offers.StringValue = _vm.VirtualAlertsPromoCount.ToString();
            _offers.Hidden = !_vm.ShowVirtualAlertsPromoButton;
        }
    }
}
