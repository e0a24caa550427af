using System;
using Foundation;
using Gotham_Common;
using HPResourceInstance.Abstractions;

namespace Oobe
{
    /// <summary>
    /// The base of the setup wizard's pages. A page shows inside the wizard host (Wizard), which
    /// hands it the setup's arguments and the clicks on the wizard's buttons and cancel
    /// confirmation.
    /// </summary>
    public class OobeViewController : BaseViewController
    {
        protected readonly IResourceInstance _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.OobeSetup);

        public OobeViewController()
        {
        }

        public OobeViewController(IntPtr handle) : base(handle)
        {
        }

        public OobeViewController(NSCoder coder) : base(coder)
        {
        }

        public OobeViewController(string nibName, NSBundle bundle) : base(nibName, bundle)
        {
        }

        /// <summary>
        /// The wizard host the page shows in.
        /// </summary>
        public OobeWizardViewController Wizard { get; set; }

        /// <summary>
        /// The wizard's Cancel.
        /// </summary>
        public virtual void HandleHomeButtonClick(object sender, EventArgs args)
        {
        }

        public virtual void HandleLeftButtonClick(object sender, EventArgs args)
        {
        }

        public virtual void HandleRightButtonClick(object sender, EventArgs args)
        {
        }

        public virtual void HandleConfirmCancelClick(object sender, ConfirmCancelArgs args)
        {
        }
    }
}
