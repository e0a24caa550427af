/*
 * Styles this controller's window as a floating dialog and hands its close to the hosted content
 * controller. AwakeFromNib sets the window's look, and WindowDidLoad subscribes to that same
 * window's will-close notification. When the window closes, the notification center calls
 * CloseWindow, which asks the content view controller to close.
 */
using System;

using AppKit;
using Foundation;

namespace SmartTasks
{
  [Register ("SmartTaskDialogWindowController")]
  public class SmartTaskDialogWindowController : NSWindowController
  {
    #region Constructors

    public SmartTaskDialogWindowController (IntPtr handle) : base (handle)
    {
    }

    [Export ("initWithCoder:")]
    public SmartTaskDialogWindowController (NSCoder coder) : base (coder)
    {
    }

    /// <summary>
    /// Loads the window from the nib named SmartTaskDialogWindow.
    /// </summary>
    public SmartTaskDialogWindowController () : base ("SmartTaskDialogWindow")
    {
    }

    public override void AwakeFromNib ()
    {
      base.AwakeFromNib ();

      // Makes the window a fixed-size, title-less, transparent floating panel that is dragged by
      // its background and sits at pop-up menu level above normal windows.
      Window.StyleMask &= ~NSWindowStyle.Resizable;
      Window.TitleVisibility = NSWindowTitleVisibility.Hidden;
      Window.MovableByWindowBackground = true;
      Window.TitlebarAppearsTransparent = true;
      Window.BackgroundColor = NSColor.Clear;
      Window.IsOpaque = false;
      Window.Level = NSWindowLevel.PopUpMenu;

    }
    #endregion

    #region Override Methods
    public override void WindowDidLoad ()
    {
      base.WindowDidLoad ();

      // Register Notification - Window closing
      NSNotificationCenter.DefaultCenter.AddObserver (this, new ObjCRuntime.Selector ("CloseWindow:"), NSWindow.WillCloseNotification, Window);
    }
    /// <summary>
    /// The export name must match the selector string registered in WindowDidLoad, or the close
    /// notification never reaches this method.
    /// </summary>
    [Export ("CloseWindow:")]
    public void CloseWindow (NSNotification notification)
    {
        // The cast below throws if the window hosts any content view controller type other than
        // SmartTaskAwarenessDialogViewController.
        Console.WriteLine ("Closed");
      ((SmartTaskAwarenessDialogViewController)Window.ContentViewController).CloseViewController();
    }
    #endregion
  }
}
