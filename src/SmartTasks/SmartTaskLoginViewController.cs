/*
 * Shows a three-page welcome carousel in a horizontal scroll view, with three dot buttons that
 * mark and choose the current page. Scrolling by hand fires the bounds-change notification, which
 * picks the page from the horizontal offset and updates the dots and description text. Clicking a
 * dot sets that page's state right away and animates the clip view to that page. The notification
 * observer is added in ViewWillAppear and removed in ViewDidDisappear.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using HPResourceInstance.Abstractions;

namespace SmartTasks
{
  [Register ("SmartTaskLoginViewController")]
  public partial class SmartTaskLoginViewController : Gotham_Common.BaseViewController
  {
    #region Constructors
    private const int DotSize = 6;
    /// <summary>
    /// Static, so it is looked up once and then shared by every instance of this controller.
    /// </summary>
    protected static IResourceInstance _smartTaskResourceInstance;
    public SmartTaskLoginViewController (IntPtr handle) : base (handle)
    {
      Initialize ();
    }

    [Export ("initWithCoder:")]
    public SmartTaskLoginViewController (NSCoder coder) : base (coder)
    {
      Initialize ();
    }

    public SmartTaskLoginViewController () : base ("SmartTaskLoginView", NSBundle.MainBundle)
    {
      Initialize ();
    }

    void Initialize ()
    {
    }
    #endregion

    #region Public Methods

    public override void ViewDidLoad ()
    {
      base.ViewDidLoad ();

      View.WantsLayer = true;
      View.Layer.CornerRadius = 20;
      View.Layer.MasksToBounds = true;

      if (_smartTaskResourceInstance == null)
      {
        _smartTaskResourceInstance = ResourceModule.GetRegisteredInstance (ResourceModuleId.SmartTasks);
      }

      // list the images
      NSArray assets = NSArray.FromStrings (new string [] { "welcome1.png", "welcome2.png", "welcome3.png" });

      // set up the content view
      NSView contentView = new NSView (new CGRect (0, 0, ImageScrollView.Frame.Width * 3, 200));

      // Lays the images side by side, one scroll-view width apart. With a width of 400 they start
      // at 0, 400 and 800, inside a 1200-wide, 200-tall content view.
      for (uint i = 0; i < assets.Count; i++)
        {
        NSImageView imageView = new NSImageView ();
        imageView.Image = new NSImage (assets.GetItem<NSString> (i));
        imageView.Frame = new CGRect (ImageScrollView.Frame.Width * i, 0, ImageScrollView.Frame.Width, 200);
        contentView.AddSubview (imageView);
        }

        // set the scroll view
        ImageScrollView.DocumentView = contentView;

        // Starts on the first page: blue first dot, grey others, first description.
        FirstDotButton.Image = BlueColourImage ();
        SecondDotButton.Image = GreyColourImage ();
        ThirdDotButton.Image = GreyColourImage ();

        TitleLabel.StringValue =  _smartTaskResourceInstance.GetString("WelcomePopUpText.Text");
        DescriptionLabel.StringValue = _smartTaskResourceInstance.GetString("Welcome1Text");
    }

    public override void ViewWillAppear ()
    {
      base.ViewWillAppear ();

      // Observes bounds changes of the scroll view's clip view, which move as its content scrolls.
      NSNotificationCenter.DefaultCenter.AddObserver (this, new ObjCRuntime.Selector ("ScrollViewChangeNotification:"), NSView.BoundsChangedNotification, ImageScrollView.ContentView);
    }

    public override void ViewDidDisappear ()
    {
      base.ViewDidDisappear ();

      NSNotificationCenter.DefaultCenter.RemoveObserver (this, NSView.BoundsChangedNotification, ImageScrollView.ContentView);
    }

    [Export ("ScrollViewChangeNotification:")]
    public void ScrollViewBoundsDidChangeNotification (NSNotification notification)
    {
      Console.WriteLine(ImageScrollView.DocumentVisibleRect.X);

      // Thresholds use the controller view's width. With a width of 400, X = 0 gives page one, 1
      // to 799 gives page two, and 800 or more gives page three.
      if (ImageScrollView.DocumentVisibleRect.X == 0)
        FirstDotEnabled ();
      else if (ImageScrollView.DocumentVisibleRect.X < View.Frame.Width * 2)
        SecondDotEnabled ();
      else
        ThirdDotEnabled ();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Moves the clip view's bounds origin through its animator inside a 0.5-second grouping. The
    /// resulting bounds changes reach ScrollViewBoundsDidChangeNotification, which sets the dots
    /// again.
    /// </summary>
    private void AnimateScrollView (nfloat Xaxis) {
      NSAnimationContext.BeginGrouping ();
      NSAnimationContext.CurrentContext.Duration = 0.5;

      NSClipView scrollView = ImageScrollView.ContentView;
      var scrollPoint = new CGPoint (Xaxis, 0);
      scrollView.Animator.SetBoundsOrigin (scrollPoint);

      NSAnimationContext.EndGrouping ();
    }

    private void FirstDotEnabled () {
      FirstDotButton.Image = BlueColourImage ();
      SecondDotButton.Image = GreyColourImage ();
      ThirdDotButton.Image = GreyColourImage ();

      DescriptionLabel.StringValue = _smartTaskResourceInstance.GetString("Welcome1Text");
    }

    private void SecondDotEnabled () {
      FirstDotButton.Image = GreyColourImage ();
      SecondDotButton.Image = BlueColourImage ();
      ThirdDotButton.Image = GreyColourImage ();

      DescriptionLabel.StringValue = _smartTaskResourceInstance.GetString("Welcome2Text");
    }

    private void ThirdDotEnabled () {
      FirstDotButton.Image = GreyColourImage ();
      SecondDotButton.Image = GreyColourImage ();
      ThirdDotButton.Image = BlueColourImage ();

      DescriptionLabel.StringValue = _smartTaskResourceInstance.GetString("Welcome3Text");
    }

    /// <summary>
    /// A layer-backed 6-by-6 view with corner radius 3, half its side, so it draws as a filled
    /// circle in the given colour.
    /// </summary>
    private NSImage BlueColourImage () {
      NSView colourView = new NSView (new CGRect (0, 0, DotSize, DotSize));
      colourView.WantsLayer = true;
      colourView.Layer.CornerRadius = 3;
      colourView.Layer.BackgroundColor = NSColor.FromRgb (74, 124, 187).CGColor;
      return CreateImage (colourView);
    }

    private NSImage GreyColourImage () {
      NSView colourView = new NSView (new CGRect (0, 0, DotSize, DotSize));
      colourView.WantsLayer = true;
      colourView.Layer.CornerRadius = 3;
      colourView.Layer.BackgroundColor = NSColor.FromRgb (123, 123, 123).CGColor;
      return CreateImage (colourView);
    }

    /// <summary>
    /// Renders the view into a bitmap at the view's own size and wraps that bitmap in a new
    /// NSImage.
    /// </summary>
    private NSImage CreateImage (NSView colorview) {
      NSBitmapImageRep bitmapRep = colorview.BitmapImageRepForCachingDisplayInRect (colorview.Bounds);

      var imgSize = new CGSize (colorview.Frame.Width, colorview.Frame.Height);
      bitmapRep.Size = imgSize;

      // Draws the view's current display, including its layer colour and rounding, into the
      // bitmap.
      colorview.CacheDisplay (colorview.Bounds, bitmapRep);

      // Create an NSImage and add the bitmap as an representation.
      NSImage image = new NSImage (imgSize);
      image.AddRepresentation (bitmapRep);

      return image;
    }
    #endregion

    #region Action Events
    partial void CloseClick (NSObject sender)
    {
      View.Window.Close ();
    }

    partial void FirstDotClick (NSObject sender)
    {
      FirstDotEnabled ();
      AnimateScrollView (0);
    }

    /// <summary>
    /// Each dot sets its page state first and then scrolls to its offset: 0, one width, or two
    /// widths.
    /// </summary>
    partial void SecondDotClick (NSObject sender)
    {
      SecondDotEnabled ();
      AnimateScrollView (ImageScrollView.Frame.Width);
    }

    partial void ThirdDotClick (NSObject sender)
    {
      ThirdDotEnabled ();
      AnimateScrollView (ImageScrollView.Frame.Width * 2);
    }
    #endregion
  }
}
