using System.CodeDom.Compiler;
using Foundation;

namespace SmartTasks
{
  partial class HomeMasterViewController
  {
    [Outlet]
    AppKit.NSCollectionView CollectionView { get; set; }

    [Outlet]
    AppKit.NSButton CreateBtn { get; set; }

    [Outlet]
    AppKit.NSTextField HeaderLbl { get; set; }

    [Outlet]
    AppKit.NSButton SortBtn { get; set; }

    [Outlet]
    AppKit.NSBox SyncBox { get; set; }

    [Outlet]
    AppKit.NSTextField SyncLbl { get; set; }

    [Outlet]
    Gotham_CustomControls.NonGradientSegmentedControl SyncSegBtn { get; set; }

    void ReleaseDesignerOutlets ()
    {
      if (CollectionView != null) {
        CollectionView.Dispose ();
        CollectionView = null;
      }

      if (CreateBtn != null) {
        CreateBtn.Dispose ();
        CreateBtn = null;
      }

      if (HeaderLbl != null) {
        HeaderLbl.Dispose ();
        HeaderLbl = null;
      }

      if (SortBtn != null) {
        SortBtn.Dispose ();
        SortBtn = null;
      }

      if (SyncBox != null) {
        SyncBox.Dispose ();
        SyncBox = null;
      }

      if (SyncLbl != null) {
        SyncLbl.Dispose ();
        SyncLbl = null;
      }

      if (SyncSegBtn != null) {
        SyncSegBtn.Dispose ();
        SyncSegBtn = null;
      }
    }
  }
}
