using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using CoreGraphics;
using Gotham_CustomControls;
using IXVEVO.ExtensionsVm.OobeSetup;
using IXVEVO.ExtensionsVm.OwsContentVm;

namespace Oobe
{
    /// <summary>
    /// The base of the setup pages that have no view of their own: each is built in code over its
    /// page's view model. A label, button or wizard button follows the view model property it shows,
    /// an alert shows when its flag turns on, and the page starts (Initialize) each time it shows.
    /// The wizard's Cancel asks for the cancel confirmation, whose answer goes to the view model.
    /// </summary>
    public abstract class OobePageViewController<TVm> : OobeViewController where TVm : CancelPageViewModel
    {
        private readonly List<NSView> _views = new List<NSView>();
        private readonly List<KeyValuePair<string, Action>> _followers = new List<KeyValuePair<string, Action>>();
        private readonly Dictionary<string, Action> _alerts = new Dictionary<string, Action>();
        private NSTextField _webFrame;
        protected readonly TVm _vm;

        protected OobePageViewController(TVm vm)
        {
            _vm = vm;
            Name = _resourceInstance.GetString("OobeSetup");
            OnAlert(nameof(CancelPageViewModel.ShowCancelConfirmation), () => _vm.ShowCancelConfirmation, () => Wizard.DisplayCancelConfirmation(_vm));
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 600));
            foreach (var view in _views)
            {
                View.AddSubview(view);
            }
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            _vm.PropertyChanged += Vm_PropertyChanged;
            _followers.ForEach(f => f.Value());
        }

        /// <summary>
        /// The page starts once it shows, since it may go on to the next page at once.
        /// </summary>
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await Initialize();
                }
                catch (Exception e)
                {
                    _logHelper.LogException(GetType().Name, e);
                }
            });
        }

        public override void ViewWillDisappear()
        {
            base.ViewWillDisappear();
            _vm.PropertyChanged -= Vm_PropertyChanged;
        }

        public override void HandleConfirmCancelClick(object sender, ConfirmCancelArgs args)
        {
            switch (args.Value)
            {
                case ConfirmCancelResponse.Ok:
                    _vm.CancelConfirmedHandler();
                    break;
                case ConfirmCancelResponse.Install:
                    _vm.ManualInstallHandler();
                    break;
                default:
                    _vm.HideCancelDialog();
                    break;
            }
        }

        protected abstract Task Initialize();

        /// <summary>
        /// Runs show now and whenever the property changes.
        /// </summary>
        protected void Follow(string property, Action show)
        {
            _followers.Add(new KeyValuePair<string, Action>(property, show));
        }

        protected void AddView(NSView view)
        {
            _views.Add(view);
        }

        protected NSTextField AddLabel(string identifier, string property, Func<string> text)
        {
            var label = NSTextField.CreateLabel(string.Empty);
            label.Identifier = identifier;
            _views.Add(label);
            Follow(property, () => label.StringValue = text() ?? string.Empty);
            return label;
        }

        /// <summary>
        /// A button shown while shown gives true (always without it).
        /// </summary>
        protected NSButton AddButton(string identifier, string title, Action action, string property = null, Func<bool> shown = null)
        {
            var button = NSButton.CreateButton(title, action);
            button.Identifier = identifier;
            _views.Add(button);
            if (shown != null)
            {
                Follow(property, () => button.Hidden = !shown());
            }
            return button;
        }

        /// <summary>
        /// A list of the items, read anew when the property changes; picking a row gives its item to
        /// picked.
        /// </summary>
        protected NSTableView AddList<T>(string identifier, string property, Func<IList<T>> items, Func<T, string> row, Action<T> picked)
        {
            var table = new NSTableView { Identifier = identifier, DataSource = new Gotham_Mac.ListTableSource(() => items().Select(row).ToList()) };
            table.SelectionDidChange += (sender, e) =>
            {
                if (table.SelectedRow >= 0 && table.SelectedRow < items().Count)
                {
                    picked(items()[(int)table.SelectedRow]);
                }
            };
            _views.Add(table);
            Follow(property, table.ReloadData);
            return table;
        }

        /// <summary>
        /// Shows the alert once the flag turns on; answered gets the value of the button pressed
        /// (null when none was).
        /// </summary>
        protected void AddAlert(string property, Func<bool> flag, Func<AlertArguments> alert, Action<int?> answered)
        {
            OnAlert(property, flag, async () => answered((await DisplayAlert(alert()))?.Value));
        }

        /// <summary>
        /// A label of the address of the online setup's web frame, hidden until a session shows one.
        /// </summary>
        protected void AddWebFrame()
        {
            _webFrame = NSTextField.CreateLabel(string.Empty);
            _webFrame.Identifier = "WebFrame";
            _webFrame.Hidden = true;
            _views.Add(_webFrame);
        }

        /// <summary>
        /// Runs the session step with the page of its web frame shown (AddWebFrame) while the
        /// session shows one.
        /// </summary>
        protected async Task Session(OwsWebContentVm content, Func<Task> step)
        {
            if (content != null)
            {
                content.PropertyChanged += Content_PropertyChanged;
            }
            await step();
            if (content != null)
            {
                content.PropertyChanged -= Content_PropertyChanged;
            }
        }

        /// <summary>
        /// A progress indicator shown while running gives true.
        /// </summary>
        protected void AddProgress(string identifier, string property, Func<bool> running)
        {
            var progress = new NSProgressIndicator { Identifier = identifier };
            _views.Add(progress);
            Follow(property, () => progress.Hidden = !running());
        }

        /// <summary>
        /// The setup's text of the key.
        /// </summary>
        protected string Text(string key)
        {
            return _resourceInstance.GetString(key);
        }

        /// <summary>
        /// An alert of the setup's texts with one button a key, valued from 0.
        /// </summary>
        protected AlertArguments Alert(AlertStyle style, string titleKey, string text, params string[] buttonKeys)
        {
            var alert = new AlertArguments(style, _resourceInstance.GetString(titleKey), text);
            for (var i = 0; i < buttonKeys.Length; i++)
            {
                alert.AddButton(i == 0 ? AlertButtonStyle.Primary : AlertButtonStyle.Secondary, _resourceInstance.GetString(buttonKeys[i]), i);
            }
            return alert;
        }

        private void OnAlert(string property, Func<bool> flag, Action show)
        {
            _alerts[property] = () =>
            {
                if (flag())
                {
                    show();
                }
            };
        }

        private void Content_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var content = (OwsWebContentVm)sender;
            InvokeOnMainThread(() =>
            {
                _webFrame.StringValue = content.NavigateUri ?? string.Empty;
                _webFrame.Hidden = !content.ShowWebFrame;
            });
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvokeOnMainThread(() =>
            {
                foreach (var follower in _followers)
                {
                    if (follower.Key == e.PropertyName)
                    {
                        follower.Value();
                    }
                }
            });
            if (_alerts.TryGetValue(e.PropertyName, out var alert))
            {
                BeginInvokeOnMainThread(alert);
            }
        }
    }
}
