/*
 * Lists the help topics of a HelpContentViewModel in a single table, each row reading "Title:
 * SubTitle". The row text comes from a function handed to ListTableSource, which reads HelpItems
 * when it is called rather than when the view loads.
 */
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using IXVEVO.ExtensionsVm.HelpContent;

namespace Gotham_Mac
{
    /// <summary>
    /// The help topics, each with its title and what it helps with.
    /// </summary>
    public class HelpContentViewController : BaseViewController
    {
        private readonly HelpContentViewModel _vm;

        public HelpContentViewController(HelpContentViewModel vm)
        {
            _vm = vm;
            Name = "Help";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            var topics = new NSTableView { Identifier = "Topics" };
            topics.DataSource = new ListTableSource(() => _vm.HelpItems.Select(i => i.Title + ": " + i.SubTitle).ToList());
            View.AddSubview(topics);
        }
    }
}
