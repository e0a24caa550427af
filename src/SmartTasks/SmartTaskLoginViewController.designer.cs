using System.CodeDom.Compiler;
using Foundation;

namespace SmartTasks
{
  partial class SmartTaskLoginViewController
  {
    [Outlet]
    AppKit.NSTextField DescriptionLabel { get; set; }

    [Outlet]
    AppKit.NSButton FirstDotButton { get; set; }

    [Outlet]
    AppKit.NSScrollView ImageScrollView { get; set; }

    [Outlet]
    AppKit.NSButton SecondDotButton { get; set; }

    [Outlet]
    AppKit.NSButton ThirdDotButton { get; set; }

    [Outlet]
    AppKit.NSTextField TitleLabel { get; set; }

    [Action ("CloseClick:")]
    partial void CloseClick (Foundation.NSObject sender);

    [Action ("FirstDotClick:")]
    partial void FirstDotClick (Foundation.NSObject sender);

    [Action ("SecondDotClick:")]
    partial void SecondDotClick (Foundation.NSObject sender);

    [Action ("ThirdDotClick:")]
    partial void ThirdDotClick (Foundation.NSObject sender);
    
    void ReleaseDesignerOutlets ()
    {
      if (DescriptionLabel != null) {
        DescriptionLabel.Dispose ();
        DescriptionLabel = null;
      }

      if (ImageScrollView != null) {
        ImageScrollView.Dispose ();
        ImageScrollView = null;
      }

      if (TitleLabel != null) {
        TitleLabel.Dispose ();
        TitleLabel = null;
      }

      if (FirstDotButton != null) {
        FirstDotButton.Dispose ();
        FirstDotButton = null;
      }

      if (SecondDotButton != null) {
        SecondDotButton.Dispose ();
        SecondDotButton = null;
      }

      if (ThirdDotButton != null) {
        ThirdDotButton.Dispose ();
        ThirdDotButton = null;
      }
    }
  }
}
