/*
 * Shows the home tiles of a PersonalizePageVm as a checkbox-style list and lets the user turn the
 * selected tile on or off or move it. Every button reads the table's selected row and changes
 * _vm.TilesList in place. Save then hands the list to the view model and goes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Gotham_Common;
using IXVEVO.CoreVm;

namespace Gotham_Mac
{
    /// <summary>
    /// Personalize: the home tiles in their order, each shown or hidden. The selected tile can be
    /// turned on or off and moved; Save keeps the order and goes back.
    /// </summary>
    public class PersonalizeViewController : BaseViewController
    {
        private readonly PersonalizePageVm _vm;
        private readonly NSTableView _tiles = new NSTableView { Identifier = "Tiles" };

        public PersonalizeViewController(PersonalizePageVm vm)
        {
            _vm = vm;
            Name = "Personalize";
            ToolbarItems = new List<ToolbarItem> { ToolbarItem.Navigation, ToolbarItem.Home, ToolbarItem.Title };
            // The source reads _vm.TilesList each time it is asked, so the rows follow the list
            // after ReloadData; a tile that is on shows as "[x] Title" and one that is off as "[ ]
            // Title".
            _tiles.DataSource = new ListTableSource(() => _vm.TilesList.Select(t => (t.IsToggleEnabled ? "[x] " : "[ ] ") + t.Title).ToList());
        }

        public override void LoadView()
        {
            View = new NSView(new CGRect(0, 0, 1024, 700));
            View.AddSubview(_tiles);
            View.AddSubview(NSButton.CreateButton("Show or hide", ToggleSelected));
            View.AddSubview(NSButton.CreateButton("Move up", () => MoveSelected(-1)));
            View.AddSubview(NSButton.CreateButton("Move down", () => MoveSelected(1)));
            View.AddSubview(NSButton.CreateButton("Save", Save));
        }

        private void ToggleSelected()
        {
            // SelectedRow is -1 when nothing is selected; ElementAtOrDefault then gives null and
            // nothing changes.
            var tile = _vm.TilesList.ElementAtOrDefault((int)_tiles.SelectedRow);
            if (tile != null)
            {
                tile.IsToggleEnabled = !tile.IsToggleEnabled;
                _tiles.ReloadData();
            }
        }

        private void MoveSelected(int by)
        {
            var from = (int)_tiles.SelectedRow;
            var to = from + by;
            // Moves that would leave the list are ignored. With 5 tiles, Move up on row 0 gives to
            // = -1 and Move down on row 4 gives to = 5, so both are skipped.
            if (from >= 0 && to >= 0 && to < _vm.TilesList.Count)
            {
                _vm.TilesList.Move(from, to);
                // Selecting the moved row keeps the same tile selected, so pressing the button
                // again keeps moving that tile.
                _tiles.SelectRow(to, false);
            }
        }

        private async void Save()
        {
            // Going back waits for the save to finish. When Navigation is null the page stays open
            // after saving.
            await _vm.SaveTiles();
            _vm.Navigation?.GoBack();
        }
    }
}
