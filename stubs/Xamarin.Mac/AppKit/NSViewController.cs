// Stand-in for macOS AppKit: a view controller. Its view is made on first use: LoadView makes a root
// view and fills the controller's outlets as a nib load would, then ViewDidLoad runs. The appear and
// disappear calls come when its window shows or leaves it, and reach its child controllers.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public class NSViewController : NSResponder
    {
        private NSView _view;
        private readonly List<NSViewController> _children = new List<NSViewController>();

        public NSViewController()
        {
        }

        public NSViewController(IntPtr handle)
            : base(handle)
        {
        }

        public NSViewController(NSCoder coder)
        {
        }

        public NSViewController(string nibNameOrNull, NSBundle nibBundleOrNull)
        {
            NibName = nibNameOrNull;
        }

        public string NibName { get; }

        public virtual string Title { get; set; }

        public NSObject RepresentedObject { get; set; }

        public CGSize PreferredContentSize { get; set; }

        public bool IsViewLoaded => _view != null;

        public virtual NSView View
        {
            get
            {
                if (_view == null)
                {
                    LoadView();
                    ViewDidLoad();
                }
                return _view;
            }
            set { _view = value; }
        }

        public NSViewController PresentingViewController { get; private set; }

        public NSViewController ParentViewController { get; private set; }

        public NSViewController[] ChildViewControllers => _children.ToArray();

        public virtual void LoadView()
        {
            _view = NibLoader.CreateRootView(this, NibName, new CGRect(0, 0, 800, 600));
            NibLoader.FillOutlets(this, _view);
        }

        public virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear()
        {
        }

        public virtual void ViewDidAppear()
        {
        }

        public virtual void ViewWillDisappear()
        {
        }

        public virtual void ViewDidDisappear()
        {
        }

        public virtual void AwakeFromNib()
        {
        }

        public void AddChildViewController(NSViewController childViewController)
        {
            childViewController.ParentViewController = this;
            _children.Add(childViewController);
        }

        /// <summary>
        /// Shows the controller as a sheet over this controller's window; the stand-in screen acts on
        /// the sheet until it is dismissed.
        /// </summary>
        public void PresentViewControllerAsSheet(NSViewController viewController)
        {
            viewController.PresentingViewController = this;
            NSApplication.SharedApplication.PresentSheet(viewController);
        }

        public void DismissViewController(NSViewController viewController)
        {
            if (viewController != null && NSApplication.SharedApplication.DismissSheet(viewController))
            {
                viewController.PresentingViewController = null;
            }
        }

        public virtual bool ShouldPerformSegue(string identifier, NSObject sender)
        {
            return true;
        }

        public virtual void PrepareForSegue(NSStoryboardSegue segue, NSObject sender)
        {
        }

        /// <summary>
        /// Runs the segue the storyboard holds for this controller under the identifier: the destination
        /// is made, PrepareForSegue runs, then it shows as a sheet.
        /// </summary>
        public void PerformSegue(string identifier, NSObject sender)
        {
            if (!ShouldPerformSegue(identifier, sender))
            {
                return;
            }
            var segue = NSStoryboard.CreateSegue(identifier, this);
            PrepareForSegue(segue, sender);
            PresentViewControllerAsSheet((NSViewController)segue.DestinationController);
        }

        internal void SendWillAppear()
        {
            ViewWillAppear();
            _children.ForEach(c => c.SendWillAppear());
        }

        internal void SendDidAppear()
        {
            ViewDidAppear();
            _children.ForEach(c => c.SendDidAppear());
        }

        internal void SendWillDisappear()
        {
            ViewWillDisappear();
            _children.ForEach(c => c.SendWillDisappear());
        }

        internal void SendDidDisappear()
        {
            ViewDidDisappear();
            _children.ForEach(c => c.SendDidDisappear());
        }
    }
}
