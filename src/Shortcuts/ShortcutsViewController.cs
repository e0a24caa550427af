/*
 * Screen controller with the fixed name "Shortcuts"; each constructor sets the name and toolbar
 * layout, and ViewDidLoad gives the view a layer with a grey background.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;
using Gotham_Common;
using CoreAnimation;

namespace Shortcuts
{
    [Register("ShortcutsViewController")]
    public class ShortcutsViewController : BaseViewController
    {
        #region Constructors
        // Called when created from unmanaged code
        public ShortcutsViewController(IntPtr handle) : base(handle)
        {
            Initialize();
        }
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public ShortcutsViewController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        // Call to load from the XIB/NIB file
        public ShortcutsViewController() : base("NSView", NSBundle.MainBundle)
        {
            Initialize();
        }
        // Shared initialization code
        void Initialize()
        {
            Name = "Shortcuts";
            // The toolbar holds navigation and home, then the title placed between two flexible
            // spaces, followed by three fixed spaces.
            ToolbarItems = new List<ToolbarItem>() { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.NSToolbarFlexibleSpaceItem, ToolbarItem.Title, ToolbarItem.NSToolbarFlexibleSpaceItem, ToolbarItem.NSToolbarSpaceItem, ToolbarItem.NSToolbarSpaceItem, ToolbarItem.NSToolbarSpaceItem };
        }
		#endregion
		#region Override methods
		public override void ViewDidLoad()
		{
            base.ViewDidLoad();
            // WantsLayer must be set first; without it View.Layer can be null and setting the
            // background colour would fail.
            View.WantsLayer = true;
            View.Layer.BackgroundColor = NSColor.Gray.CGColor;
		}
		#endregion

	}
}
