/*
 * Shows one of three states of SolutionFinderVm, recomputed by Refresh on load and on every
 * property change. While OptInRequired is set, it shows the opt-in offer. Once solutions are
 * retrieved, it shows the count message with either the solution list and Open, or the sorry
 * message and the support site. The buttons hand off to the view model's commands, except Open,
 * which passes the selected solution to the solution finder service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using Gotham_Mac;
using IXVEVO.ExtensionsVm.SolutionFinderVm;
using IXVEVO.SolutionFinderService.Abstractions;

namespace Support
{
    /// <summary>
    /// The solutions found for the printer's status: how many, each with its title and description
    /// (the selected one opens in the browser), the product's support, or, without the usage-data
    /// opt-in, the offer to turn it on.
    /// </summary>
    public class SolutionFinderViewController : BaseViewController
    {
        private readonly SolutionFinderVm _vm;
        private readonly ISolutionFinderService _solutionFinder;
        private readonly NSTextField _found = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _sorry = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _website = NSTextField.CreateLabel(string.Empty);
        private readonly NSTextField _optIn = NSTextField.CreateLabel("Solutions are found with the usage data you share. Turn sharing on to see them.");
        private readonly NSProgressIndicator _waiting = new NSProgressIndicator { Identifier = "Waiting", Indeterminate = true };
        private readonly NSTableView _solutions = new NSTableView { Identifier = "Solutions" };
        private readonly NSButton _open;
        private readonly NSButton _turnOn;

        public SolutionFinderViewController(SolutionFinderVm vm, ISolutionFinderService solutionFinder)
        {
            _vm = vm;
            _solutionFinder = solutionFinder;
            Name = "Solutions";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            _found.Identifier = "Found";
            _sorry.Identifier = "Sorry";
            _website.Identifier = "SupportWebSite";
            _optIn.Identifier = "OptIn";
            // Each row reads "Title: Description".
            _solutions.DataSource = new ListTableSource(() => _vm.Solutions.Select(s => s.Title + ": " + s.Description).ToList());
            _open = NSButton.CreateButton("Open", () =>
            {
                // With no row selected, SelectedRow is -1, ElementAtOrDefault returns null, and
                // Open does nothing.
                var solution = _vm.Solutions.ElementAtOrDefault((int)_solutions.SelectedRow);
                if (solution != null)
                {
                    _solutionFinder.LaunchSolution(solution);
                }
            });
            _turnOn = NSButton.CreateButton("Turn on sharing", () => _vm.OptInCommand.Execute(null));
            // Subscribed once for the controller's lifetime, so changes refresh the view whether
            // or not it is showing.
            _vm.PropertyChanged += Vm_PropertyChanged;
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_waiting);
            View.AddSubview(_optIn);
            View.AddSubview(_turnOn);
            View.AddSubview(_found);
            View.AddSubview(_solutions);
            View.AddSubview(_open);
            View.AddSubview(_sorry);
            View.AddSubview(_website);
            View.AddSubview(NSButton.CreateButton("Product support", () => _vm.SupportCommand.Execute(null)));
            View.AddSubview(NSButton.CreateButton("Close", () => _vm.CancelCommand.Execute(null)));
            Refresh();
        }

        private void Vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            // Results show only when retrieved and no opt-in is needed. For example, retrieved
            // with SolutionsFound false shows the found message, sorry message and website, and
            // hides the list and Open.
            var shown = _vm.SolutionsRetrieved && !_vm.OptInRequired;
            _optIn.Hidden = !_vm.OptInRequired;
            _turnOn.Hidden = !_vm.OptInRequired;
            _found.StringValue = _vm.SolutionsFoundMessage ?? string.Empty;
            _found.Hidden = !shown;
            _solutions.Hidden = !shown || !_vm.SolutionsFound;
            // Open follows the list, and the website follows the sorry message, so each pair shows
            // and hides together.
            _open.Hidden = _solutions.Hidden;
            _sorry.StringValue = _vm.SorryMessage ?? string.Empty;
            _sorry.Hidden = !shown || _vm.SolutionsFound;
            _website.StringValue = _vm.SupportWebSite ?? string.Empty;
            _website.Hidden = _sorry.Hidden;
            // Reloaded on every refresh, whether the list is hidden or not.
            _solutions.ReloadData();
            // The spinner follows WaitingForData alone and hides none of the other states.
            if (_vm.WaitingForData)
            {
                _waiting.StartAnimation(null);
            }
            else
            {
                _waiting.StopAnimation(null);
            }
        }
    }
}
