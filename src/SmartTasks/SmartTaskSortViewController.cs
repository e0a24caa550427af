/*
 * Builds a list of four sort choices: name ascending and descending, and creation date ascending
 * and descending. Each choice is a 40-high row holding a button. Pressing a button raises
 * SortCommandEvent with that choice's item, and whoever handles the event does the sorting. VM
 * must be set before the view loads, because the commands are read from it then.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.SmartTasks;

namespace SmartTasks
{
    /// <summary>
    /// The ways to sort the Smart Tasks, a row each; choosing one tells the presenting page, which
    /// sorts and closes this.
    /// </summary>
    public class SmartTaskSortViewController : BaseViewController
    {
        public SmartTasksMainViewModel VM { get; set; }

        public NSViewController Presentor { get; set; }

        public event EventHandler<SortCommandEventArgs> SortCommandEvent;

        public override void LoadView()
        {
            var resources = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks);
            var items = new List<SortItem>
            {
                new SortItem(resources.GetString("SortByNameAsc"), VM.SortByNameAscCommand),
                new SortItem(resources.GetString("SortByNameDesc"), VM.SortByNameDescCommand),
                new SortItem(resources.GetString("SortByCreatedAtAsc"), VM.SortByCreatedAtAscCommnad),
                new SortItem(resources.GetString("SortByCreatedAtDesc"), VM.SortByCreatedAtDescCommnad)
            };
            // The height grows with the number of choices: four rows of 40 give 160.
            View = new NSView(new CGRect(0, 0, 240, 40 * items.Count)) { Identifier = "Sort" };
            foreach (var item in items)
            {
                var row = new SortCustomView(new CGRect(0, 0, 240, 40), CGRect.Empty);
                row.AddSubview(NSButton.CreateButton(item.Title, () => SortCommandEvent?.Invoke(this, new SortCommandEventArgs(item))));
                View.AddSubview(row);
            }
        }
    }
}
