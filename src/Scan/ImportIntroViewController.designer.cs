// WARNING
//
// This file has been generated automatically by Xamarin Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Scan
{
    partial class ImportIntroViewController
    {
        [Outlet]
        AppKit.NSImageView ArrowView { get; set; }

        [Outlet]
        Gotham_CustomControls.GreyButtonWithText CancelButton { get; set; }

        [Outlet]
        AppKit.NSImageView EnhancedImageView { get; set; }

        [Outlet]
        Gotham_CustomControls.BlueButtonWithText ImportButton { get; set; }

        [Outlet]
        AppKit.NSTextField ImportFirstLaunchTitle { get; set; }

        [Outlet]
        AppKit.NSView IntroPopUpView { get; set; }

        [Outlet]
        AppKit.NSTextField IntroTextView { get; set; }

        [Outlet]
        AppKit.NSImageView OriginalSampleView { get; set; }

        [Action ("OnCancel_Click:")]
        partial void OnCancel_Click (Foundation.NSObject sender);

        [Action ("OnCloseBtn_Click:")]
        partial void OnCloseBtn_Click (Foundation.NSObject sender);

        [Action ("OnImport_Click:")]
        partial void OnImport_Click (Foundation.NSObject sender);

        void ReleaseDesignerOutlets ()
        {
            if (ArrowView != null) {
                ArrowView.Dispose ();
                ArrowView = null;
            }

            if (CancelButton != null) {
                CancelButton.Dispose ();
                CancelButton = null;
            }

            if (EnhancedImageView != null) {
                EnhancedImageView.Dispose ();
                EnhancedImageView = null;
            }

            if (ImportButton != null) {
                ImportButton.Dispose ();
                ImportButton = null;
            }

            if (ImportFirstLaunchTitle != null) {
                ImportFirstLaunchTitle.Dispose ();
                ImportFirstLaunchTitle = null;
            }

            if (IntroTextView != null) {
                IntroTextView.Dispose ();
                IntroTextView = null;
            }

            if (OriginalSampleView != null) {
                OriginalSampleView.Dispose ();
                OriginalSampleView = null;
            }

            if (IntroPopUpView != null) {
                IntroPopUpView.Dispose ();
                IntroPopUpView = null;
            }
        }
    }
}
