using AppKit;
using CoreGraphics;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.SmartTasks;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace SmartTasks
{
    /// <summary>
    /// The Smart Tasks welcome, in its dialog window: the carousel of what Smart Tasks do, and the
    /// choices to get started, to go on with the Smart Tasks the user already has, or to skip.
    /// </summary>
    public class SmartTaskAwarenessDialogViewController : BaseViewController
    {
        private readonly SmartTasksMainViewModel _vm;
        private readonly SmartTaskLoginViewController _carousel = new SmartTaskLoginViewController();
        private bool _answered;

        public SmartTaskAwarenessDialogViewController(SmartTasksMainViewModel vm)
        {
            _vm = vm;
            AddChildViewController(_carousel);
        }

        public override void LoadView()
        {
            var resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks);
            View = new NSView(new CGRect(0, 0, 600, 500)) { Identifier = "SmartTasksWelcome" };
            View.AddSubview(_carousel.View);
            View.AddSubview(NSButton.CreateButton(resources.GetString("GetStartedButton.Content"), () => Answer(_vm.WelcomeGetStartedCommand)));
            View.AddSubview(NSButton.CreateButton(resources.GetString("WelcomeAlreadyHaveButton"), () => Answer(_vm.WelcomeAlreadyHaveCommand)));
            View.AddSubview(NSButton.CreateButton(resources.GetString("WelcomeSkipButton"), () => Answer(_vm.WelcomeSkipCommand)));
        }

        /// <summary>
        /// The dialog's window closes; closed without an answer, the welcome is skipped.
        /// </summary>
        public void CloseViewController()
        {
            if (!_answered)
            {
                _answered = true;
                _vm.WelcomeSkipCommand.Execute(null);
            }
        }

        private void Answer(BindableCommand command)
        {
            _answered = true;
            View.Window?.Close();
            command.Execute(null);
        }
    }
}
