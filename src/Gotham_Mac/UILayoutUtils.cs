using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace Gotham_Mac
{
	public static class UILayoutUtils
	{
        #region Shared Members
        private static NSProcessInfo gProcessInfo= new NSProcessInfo();
        #endregion
        #region Public Methods

        // Returns either the LTRImageName or the RTLImageName depending on whether or not the UI Layout Direction is Left-To-Right (LTR)
        // or Right-To-Left (RTL).  If the RTLImageName is not defined or the necessary NSImage
        // resource cannot be loaded or found, then this method will return null.
        public static NSImage GetLayoutSwappedImage(string LTRImageName, string RTLImageName)
        {
            // Returns null when the chosen name is empty or null.
            NSImage img = null;
            var imgStr = GetLayoutSwappedString(LTRImageName, RTLImageName);
            if (imgStr.Length > 0)
            {
                img = new NSImage(imgStr);
            }
            if (img == null)
            {
                img = null;
            }
            return img;
        }


        /// <summary>
        /// A single image mirrored at run time for right-to-left layouts instead of a second image
        /// file; an empty name gives null.
        /// </summary>
        public static NSImage GetLayoutMirrorableImage(string LTRImageName)
        {
            NSImage retImg = null;
            NSImage img = null;
            var imageStr = LTRImageName;

            if (imageStr.Length > 0)
            {
                img = new NSImage(imageStr);
                retImg = img;

                if (UILayoutIsRTL())
                {
                    retImg = HorizontalMirrorImage(img);
                }
            }

            if (retImg == null)
            {
                retImg = null;
            }
            return retImg;

        }


        private static NSImage HorizontalMirrorImage(NSImage inImage)
        {
            NSImage img = inImage;
            CGSize imgSize = img.Size;
            CGSize size = new CGSize(imgSize.Width, imgSize.Height);
            CGRect rect = new CGRect(0, 0, size.Width, size.Height);

            NSImage mirroredImage = new NSImage(size);
            // Drawing goes into the new image between LockFocus and UnlockFocus.
            mirroredImage.LockFocus();
            NSGraphicsContext.CurrentContext.ImageInterpolation = NSImageInterpolation.Medium;

            NSAffineTransform transform = new NSAffineTransform();
            // Shifting right by the width and then scaling x by -1 maps x to width - x, so the
            // flipped image stays in the 0..width box.
            transform.Translate(imgSize.Width, 0);
            transform.Scale(-1, 1);
            transform.Concat();

            img.Draw(rect);
            mirroredImage.UnlockFocus();

            return mirroredImage;
        }

        // Returns either the LTRString or the RTLString depending on whether or not the UI Layout Direction is Left-To-Right (LTR)
        // or Right-To-Left (RTL).  If the RTLImageName is not defined or the necessary string
        // resource cannot be loaded or found, then this method will return an empty string.
        public static string GetLayoutSwappedString(string LTRString, string RTLString)
        {
            // A null choice, for example an RTL value left out, becomes an empty string.
            string str = UILayoutIsRTL() ? RTLString : LTRString;

            if (str == null)
            {
                str = "";
            }

            return str;
        }

        // This returns a bool value that indicates whether or not the system UI Layout Direction is Right-To-Left (RTL).
        public static bool UILayoutIsRTL()
        {
            return (NSApplication.SharedApplication.UserInterfaceLayoutDirection == NSApplicationLayoutDirection.RightToLeft ? true : false);
        }

        #region ForPostOSXMigration

        // This returns a float value that represents the MacOS Version i.e. 10.12.3 or 10.14.3
        // Using this float value, we can compare our MacOS version with the referenced version.
        public static float macOSVersionAsFloat()
        {
            float osVersion = 0.00f;

            int MacMajorVS = (int)gProcessInfo.OperatingSystemVersion.Major;
            int MacMinorVS = (int)gProcessInfo.OperatingSystemVersion.Minor;

            // Minor is divided by 100, so 10.14 gives 10.14 and 11.2 gives 11.02; the patch number
            // is ignored and minors of 100 or more would overlap the next major.
            osVersion = MacMajorVS + ((float)MacMinorVS / 100);

            return osVersion;
        }
        #endregion
        #endregion
    }
}
