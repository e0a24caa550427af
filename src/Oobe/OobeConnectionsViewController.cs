/*
 * Shows a header and four numbered steps. Each step is a text label with a description that
 * appears only while its visibility flag is set. Five error alerts and a reconnect warning are
 * raised by view-model flags. The wizard's right button is hidden and no right or left click is
 * handled here, so the page moves on only through the view model and the alert answers.
 * TryAgainOrExit is shared by the two connect errors for their try-again-or-exit choice.
 */
using System;
using System.Threading.Tasks;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;

namespace Oobe
{
    /// <summary>
    /// Gives the printer the network, step by step: find the printer, prepare it, its address, finish.
    /// </summary>
    public class OobeConnectionsViewController : OobePageViewController<OobeConnectionsViewModel>
    {
        public OobeConnectionsViewController(OobeConnectionsViewModel vm)
            : base(vm)
        {
            AddLabel("Header", nameof(vm.TextHeaderString), () => _vm.TextHeaderString);
            // The description getter yields an empty string while TextDesc1Visibility is false,
            // which blanks the text without removing the label.
            Step(1, nameof(vm.Text1String), () => _vm.Text1String, nameof(vm.TextDesc1String), () => _vm.TextDesc1Visibility ? _vm.TextDesc1String : string.Empty, nameof(vm.TextDesc1Visibility));
            Step(2, nameof(vm.Text2String), () => _vm.Text2String, nameof(vm.TextDesc2String), () => _vm.TextDesc2Visibility ? _vm.TextDesc2String : string.Empty, nameof(vm.TextDesc2Visibility));
            Step(3, nameof(vm.Text3String), () => _vm.Text3String, nameof(vm.TextDesc3String), () => _vm.TextDesc3Visibility ? _vm.TextDesc3String : string.Empty, nameof(vm.TextDesc3Visibility));
            Step(4, nameof(vm.Text4String), () => _vm.Text4String, nameof(vm.TextDesc4String), () => _vm.TextDesc4Visibility ? _vm.TextDesc4String : string.Empty, nameof(vm.TextDesc4Visibility));
            Follow(string.Empty, () => Wizard.RightButtonVisible = false);
            AddAlert(nameof(vm.DisplayError), () => _vm.DisplayError, () => Alert(AlertStyle.Error, "FinishError/Text", Text("ConnectError/Text"), "TryAgainBtn/Content", "Exit"),
                async answer => await TryAgainOrExit(answer));
            AddAlert(nameof(vm.DisplayConnectError), () => _vm.DisplayConnectError, () => Alert(AlertStyle.Error, "FindPrinterError/Text", Text("ConnectError/Text"), "TryAgainBtn/Content", "Exit"),
                async answer => await TryAgainOrExit(answer));
            AddAlert(nameof(vm.DisplaySecondError), () => _vm.DisplaySecondError, () => Alert(AlertStyle.Error, "FinishError/Text", Text("SecondError/Text"), "Continue/Content", "Exit"),
                answer =>
                {
                    // Answer 0 is the first button, Continue; any other answer, including the
                    // second button Exit, leaves the setup.
                    if (answer == 0)
                    {
                        _vm.ContinueAfterFailingHandler();
                    }
                    else
                    {
                        _vm.ExitSetupHandler();
                    }
                });
            AddAlert(nameof(vm.ShowTryEthernetError), () => _vm.ShowTryEthernetError, () => Alert(AlertStyle.Error, "FinishError/Text", Text("TryEthernetError/Text"), "TryEthernet/Content", "TryAgainBtn/Content"),
                async answer =>
                {
                    // Here the first button tries Ethernet and the second retries, the reverse of
                    // the connect alerts, where 0 retries.
                    if (answer == 0)
                    {
                        _vm.TryEthernetHandler();
                    }
                    else
                    {
                        await _vm.TryAgainHandler();
                    }
                });
            AddAlert(nameof(vm.ShowCheckUpdateError), () => _vm.ShowCheckUpdateError, () => Alert(AlertStyle.Error, "FinishError/Text", Text("CheckUpdateError/Text"), "Continue/Content", "Exit"),
                async answer =>
                {
                    if (answer == 0)
                    {
                        await _vm.CheckUpdateHandler();
                    }
                    else
                    {
                        _vm.ExitSetupHandler();
                    }
                });
            AddAlert(nameof(vm.DisplayReconnectErrorOverlay), () => _vm.DisplayReconnectErrorOverlay, () => Alert(AlertStyle.Warning, "RevertNetwork/Text", Text("ReconnectError/Text"), "Done/Content"),
                async answer => await _vm.ReconnectDoneHandler());
        }

        /// <summary>
        /// A step's text with its description below it.
        /// </summary>
        private void Step(int step, string textProperty, Func<string> text, string descriptionProperty, Func<string> description, string visibilityProperty)
        {
            AddLabel("Step" + step, textProperty, text);
            var label = AddLabel("Step" + step + "Description", descriptionProperty, description);
            // The description label is bound to the description's own property, so this extra
            // Follow on the visibility property refreshes it when only the flag changes. The null
            // check keeps a missing string from reaching StringValue.
            Follow(visibilityProperty, () => label.StringValue = description() ?? string.Empty);
        }

        private async Task TryAgainOrExit(int? answer)
        {
            // Because answer is nullable, a null answer fails this test and exits, as does any
            // button other than the first.
            if (answer == 0)
            {
                await _vm.TryAgainHandler();
            }
            else
            {
                _vm.ExitSetupHandler();
            }
        }

        protected override Task Initialize()
        {
            return _vm.Initialize();
        }


        public override void HandleHomeButtonClick(object sender, EventArgs args)
        {
            _vm.CancelButtonHandler();
        }
    }
}
