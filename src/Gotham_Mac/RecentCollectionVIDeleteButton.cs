/*
 * Button class registered for use from nib files, with constructors for code, a native handle and
 * nib decoding; it adds no behavior beyond carrying an item view model.
 */
using System;
using System.Linq;

using DevicePicker;
using Foundation;
using AppKit;

using Gotham_Libraries;
using Gotham_Mac;

namespace Gotham_Mac
{
    [Register ("RecentCollectionVIDeleteButton")]
    public class RecentCollectionVIDeleteButton : NSButton
    {
        #region Constructors
        public RecentCollectionVIDeleteButton()
        {;}

        // Called when created from unmanaged code
        public RecentCollectionVIDeleteButton(IntPtr handle) : base(handle)
        {;}

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public RecentCollectionVIDeleteButton(NSCoder coder) : base(coder)
        {;}

        #endregion
        #region public Members
        /// <summary>
        /// Public and never set in this class; a handler that receives this button as sender can
        /// read the item's view model from it.
        /// </summary>
        public ItemViewModel<PickerDeviceModel, RecentCollectionViewItemViewModel> ItemVm;
        #endregion
    }
}
