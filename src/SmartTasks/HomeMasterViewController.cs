/*
 * Shows the user's smart-task shortcuts in a single-section collection view, with create, sort and
 * sync controls, and keeps it in step with the view model. The one-time setup in ViewWillAppear
 * builds the collection helper. Every appearance then rebuilds the list from VM.Shortcuts and
 * subscribes to the view model's property and collection events. ViewWillDisappear removes those
 * subscriptions, so handlers are not stacked across appearances. Selecting an item, sorting and
 * toggling sync all go back to the view model, whose changes flow back through VM_PropertyChanged
 * and ShortcutsVmList_CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Gotham_Libraries;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.SmartTasks;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace SmartTasks
{
  /// <summary>
  /// A titled group of shortcuts. The collection helper reads each section's items through its
  /// Shortcuts list.
  /// </summary>
  public class ShortcutSection
  {
    public string Title { get; set; }
    public List<ShortcutViewModel> Shortcuts { get; set; } = new List<ShortcutViewModel>();
  }

  [Register ("HomeMasterViewController")]
  public partial class HomeMasterViewController : SmartTasksBaseController
  {
    #region Private Variables
    /// <summary>
    /// Set after the first ViewWillAppear, so labels, layout and the collection helper are created
    /// only once per controller.
    /// </summary>
    private bool _appeared;

    // CollectionView Helper
    private CollectionViewHelper<ShortcutSection, ShortcutViewModel, SmartTasksCollectionViewItemViewModel> _cvHelper;
    /// <summary>
    /// Holds exactly one section with an empty title, which is why every AddItem call in this class
    /// targets section 0.
    /// </summary>
    List<ShortcutSection> _sections;

    #endregion

    #region Constructors
    public HomeMasterViewController (IntPtr handle) : base (handle)
    {
      Initialize ();
    }

    [Export ("initWithCoder:")]
    public HomeMasterViewController (NSCoder coder) : base (coder)
    {
      Initialize ();
    }

    public HomeMasterViewController () : base ("NSView", NSBundle.MainBundle)
    {
      Initialize ();
    }

    /// <summary>
    /// Shared by all three constructors, so every instance is marked as the master pane and not the
    /// detail pane.
    /// </summary>
    void Initialize ()
    {
      IsMaster = true;
      IsDetail = !IsMaster;
    }

    #endregion

    #region View Life Cycle
    public override void ViewDidLoad ()
    {
      base.ViewDidLoad ();
      View.WantsLayer = true;
      View.Layer.BackgroundColor = NSColor.White.CGColor;

    }

    public override void ViewWillAppear ()
    {
      base.ViewWillAppear ();

      // Later appearances skip this block and reuse the existing _cvHelper, which the code after
      // the block needs to be non-null.
      if (!_appeared)
        {
        // The right-to-left title uses a different resource key and puts the icon character after
        // the text instead of before it.
        if (UILayoutUtils.UILayoutIsRTL())
        {
          CreateBtn.Title = "\u202A" + _resourceInstance.GetString ("CreateSmartTaskTitle") + "\u200F  \uE750\u202C";
        }
        else
        {
          CreateBtn.Title = "\uE750 " + _resourceInstance.GetString ("CreateShortcutText.Content");
        }

        HeaderLbl.StringValue = _resourceInstance.GetString ("MyShortcutsListTitle.Text");
        SyncLbl.StringValue = _resourceInstance.GetString ("SyncSmartTaskText.Text");
        SyncLbl.ToolTip = SyncLbl.StringValue;
        // Segment 1 stands for "on" and segment 0 for "off"; OnSync reads the control back with
        // the same mapping.
        SyncBox.Hidden = !VM.IsSyncSupported;

        SyncSegBtn.SetLabel (_offString, 0);
        SyncSegBtn.SetLabel (_onString, 1);
        SyncSegBtn.SelectedSegment = VM.IsSynced ? 1 : 0;

        _appeared = true;

        // Set fixed Collection
        CollectionView.WantsLayer = true;
        CollectionView.Layer.BackgroundColor = NSColor.White.CGColor;
        CollectionView.EnclosingScrollView.BorderType = NSBorderType.NoBorder;
        CollectionView.BackgroundColors = new NSColor [] { NSColor.Clear };

        // The section starts empty. Items are added after setup from VM.Shortcuts.
        _sections = new List<ShortcutSection> { new ShortcutSection { Title = string.Empty, Shortcuts = new List<ShortcutViewModel>() } };

        // The lambda gives the helper each section's item list. The layout factory sets zero
        // insets and spacing, so items sit edge to edge at the size the helper passes in.
        _cvHelper = new CollectionViewHelper<ShortcutSection, ShortcutViewModel, SmartTasksCollectionViewItemViewModel> (
        CollectionView, _sections, s => s.Shortcuts, "SmartTasksCollectionViewItem",
        false, null,
        itemSize => new NSCollectionViewFlowLayout ()
                    {
                    ItemSize = itemSize,
                    SectionInset = new NSEdgeInsets (0, 0, 0, 0),
                    MinimumInteritemSpacing = 0,
                    MinimumLineSpacing = 0
                   },
        false
        );

        // Any selection payload that is not a ShortcutViewModel is ignored. A valid one is handed
        // to the view model on the main thread.
        _cvHelper.OnItemSelected += (sender, notification) =>
        {
          var selectedItem = notification as ShortcutViewModel;
          if (selectedItem != null)
          {
            this.InvokeOnMainThread (() =>
              VM.SetSelectedSmartTask (selectedItem)
            );
          }
        };
      }

      CreateBtn.Enabled = !VM.IsBusy;

      // Paired with the removals in ViewWillDisappear. Subscribing here on every appearance
      // without that removal would fire each handler once per past appearance.
      VM.PropertyChanged += VM_PropertyChanged;
      VM.Shortcuts.CollectionChanged += ShortcutsVmList_CollectionChanged;

      // Clears the helper and re-adds every shortcut, so the view matches changes made to the list
      // while this view was hidden.
      _cvHelper.DeleteAll ();
      foreach (var smarttask in VM.Shortcuts) {
        Console.WriteLine ("SmartTask: " + smarttask.Title);
        _cvHelper.AddItem (0, smarttask);
      }

      // This path only hides the sort button. The "Shortcuts" property handler is the place where
      // it is shown again.
      if (VM.Shortcuts.Count <= 1) {
        SortBtn.Hidden = true;
      }

      // Restores a highlight only when the summary is showing and nothing is selected yet. It
      // picks the first shortcut whose Title equals the selected shortcut's Title.
      if (VM.ShowShortcutSummary && _cvHelper.Selections.Count () == 0) {
        var selectedItem = VM.Shortcuts.Where (shortcut => shortcut.Title.Equals (VM.SelectedShortcut.Title));
        if (selectedItem.Any ())
          {
          NSIndexPath defaultSelection = _cvHelper.GetItemIndexPath (selectedItem.First ());
          if (defaultSelection != null)
            _cvHelper.AddSelection (defaultSelection);
          }
      }
    }

    public override void ViewDidAppear ()
    {
      base.ViewDidAppear ();
    }

    public override void ViewWillDisappear ()
    {
      base.ViewWillDisappear ();
      VM.PropertyChanged -= VM_PropertyChanged;
      VM.Shortcuts.CollectionChanged -= ShortcutsVmList_CollectionChanged;
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Every property change appends its value to a trace line. Unknown property names are logged
    /// as "not handled".
    /// </summary>
    void VM_PropertyChanged (object sender, PropertyChangedEventArgs e)
    {
        if (VM == null)
          return;

        string traceMessage = "VM_PropertyChanged (Home/Master): " + e.PropertyName + "= ";

        switch (e.PropertyName)
        {
          case "IsBusy":
            traceMessage += VM.IsBusy.ToString();
            CreateBtn.Enabled = !VM.IsBusy;
            RaiseSmartTasksEvent(SmartTasksViewEvent.Busy, IsMaster, false, null);
            break;

          case "IsSynced":
            traceMessage += VM.IsSynced.ToString();
            SyncSegBtn.SelectedSegment = VM.IsSynced ? 1 : 0;
            break;

          case "ShowEmptyShortcuts":
            traceMessage += VM.ShowEmptyShortcuts.ToString();
            break;

          // Replacing the whole list rebuilds the collection view from scratch. The sort button is
          // visible only for two or more shortcuts: 1 hides it, 3 shows it.
          case "Shortcuts":
            traceMessage += VM.Shortcuts?.ToString();
            if (VM.Shortcuts != null)
            {
              _cvHelper.DeleteAll();
              foreach (var smarttask in VM.Shortcuts) {
                Console.WriteLine("SmartTask: " + smarttask.Title);
                _cvHelper.AddItem(0, smarttask);
                }
              if (VM.Shortcuts.Count <= 1) {
                SortBtn.Hidden = true;
                } else {
                SortBtn.Hidden = false;
                }

              // With no shortcuts left, this view takes itself out of the hierarchy and tells the
              // view model to show the empty state.
              if (VM.Shortcuts.Count == 0)
              {
                View.RemoveFromSuperview();
                VM.ShowEmptyShortcuts = true;
              }
            }

            break;

          case "ShowMyShortcutsView":
            traceMessage += VM.ShowMyShortcutsView.ToString();
            break;
          case "ShowSmartTasksScan_Flyout":
            traceMessage += VM.ShowSmartTasksScan_Flyout.ToString();
            break;


          case "PrintCopiesList":
            traceMessage += VM.PrintCopiesList?.ToString();
            break;
          case "SelectedShortcut":
            traceMessage += VM.SelectedShortcut?.Title;
            break;

          // Same default-selection rule as in ViewWillAppear, applied when the summary is switched
          // on while this view is already visible.
          case "ShowShortcutSummary":
            traceMessage += VM.ShowShortcutSummary.ToString();
            if (VM.ShowShortcutSummary && _cvHelper.Selections.Count () == 0) {
            var selectedItem = VM.Shortcuts.Where (shortcut => shortcut.Title.Equals (VM.SelectedShortcut.Title));
              if (selectedItem.Any ())
                {
                NSIndexPath defaultSelection = _cvHelper.GetItemIndexPath (selectedItem.First ());
                if (defaultSelection != null)
                  _cvHelper.AddSelection (defaultSelection);
                }
              }
              break;
          case "IsEditMode":
            traceMessage += VM.IsEditMode.ToString();
            break;

          case "ShowCreateEditView":
            traceMessage += VM.ShowCreateEditView.ToString();
            break;
          case "ShowTextSplash":
            traceMessage += VM.ShowTextSplash.ToString();
            break;

          default:
            traceMessage += "not handled";
            break;
        }

        Console.WriteLine(traceMessage);
    }

    /// <summary>
    /// Handles only Reset, Add and Remove. Added items are appended to section 0 in the order they
    /// arrive in NewItems, and removed items are looked up by instance.
    /// </summary>
    void ShortcutsVmList_CollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Reset)
        _cvHelper.DeleteAll ();

      if (e.Action == NotifyCollectionChangedAction.Add)
      {
        foreach (ShortcutViewModel item in e.NewItems)
        {
            Console.WriteLine ("SmartTask: " + item.Title);
            _cvHelper.AddItem (0, item);
        }
      }

      if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        foreach (ShortcutViewModel item in e.OldItems)
        {
            Console.WriteLine ("Delete SmartTask: " + item.Title);
            _cvHelper.DeleteItem(item);
        }
      }
    }

    #endregion

    #region Override Methods
    /// <summary>
    /// Blocks the sort segue unless the helper holds more than one item; every other segue
    /// identifier is allowed.
    /// </summary>
    public override bool ShouldPerformSegue (string identifier, NSObject sender)
    {
      bool performsegue = true;

      if (identifier.Equals("SmartTaskSortSegue"))
        // the sorting options are only shown if there is more than one smart task
        performsegue = _cvHelper.GetTotalNumberofItems() > 1;

      return performsegue;
    }

    public override void PrepareForSegue (NSStoryboardSegue segue, NSObject sender)
    {
      base.PrepareForSegue (segue, sender);

      switch (segue.Identifier)
      {
          case "SmartTaskSortSegue":
            var sortController = segue.DestinationController as SmartTaskSortViewController;
            sortController.VM = VM;
            sortController.Presentor = this;
            // The selection is cleared before the chosen sort command runs. The sheet is then
            // dismissed and the view model's item selection and start button are reset.
            sortController.SortCommandEvent += (sortViewController, e) =>
            {
              {
                _cvHelper.ClearSelection ();
                e.SortItem.Command.Execute (null);
                DismissViewController (sortViewController as SmartTaskSortViewController);
                VM.ItemSelected = null;
                VM.EnableStartBtn = false;
              }
            };
            break;
      }
    }

    #endregion

    #region Action Events

	[Action ("OnCreate_Click:")]
	private void OnCreate_Click(NSObject sender)
	{
		VM.CreateShortcutCommand.Execute(null);
	}
    /// <summary>
    /// Segment 1 turns sync on and any other segment turns it off. The IsSynced property change
    /// then re-syncs the control.
    /// </summary>
    [Action ("OnSync:")]
    private void OnSync (NSObject sender)
    {
      VM.IsSynced = (SyncSegBtn.SelectedSegment == 1);
    }

    #endregion
  }
}
