/*
 * Exercises the home page's tile list and command set as held by the program's
 * ApplicationCapabilities. It covers the shipped order, the user's hiding and toggling as saved by
 * UpdateTiles to SortedTiles.xml, and reading that back through a freshly initialized capabilities
 * object. Each tile test first saves an empty list so GetSortedTiles returns the shipped order,
 * and saves it empty again at the end so later tests in the shared collection see the same
 * default. The other tests check that commands come from the extension with resolvable names, and
 * that help items come from their resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.ExtensionsVm.HelpContent;
using Xunit;

namespace Gotham_Mac.Tests.ViewModels
{
    /// <summary>
    /// The home page's tiles and commands, from the program's application capabilities.
    /// </summary>
    [Collection("Program")]
    public class HomeTilesTests
    {
        /// <summary>
        /// A new capabilities object over the same file system and storage, so reading through it
        /// shows what was persisted rather than what the shared instance holds in memory.
        /// </summary>
        private static async Task<MacApplicationCapabilities> LoadCapabilities()
        {
            var caps = new MacApplicationCapabilities(AppDelegate.FileSystem, AppDelegate.AppStorage, AppDelegate.Logger);
            await caps.InitializeAsync(AppDelegate.DeviceManager, AppDelegate.Logger, AppDelegate.AppStorage, AppDelegate.DeveloperSettings);
            return caps;
        }

        [Fact]
        public async Task TilesAreSortedHiddenSavedAndReloaded()
        {
            await AppDelegate.AppStorage.SaveList<SortedTiles>("SortedTiles.xml", new List<SortedTiles>());
            var shipped = await AppDelegate.ApplicationCapabilities.GetSortedTiles();
            // DefaultSortOrder is a ", "-separated list of sort ids; empty entries are dropped.
            var shippedOrder = shipped.DefaultSortOrder.Split(", ", StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "PrinterSettings", "SmartTasks", "SoftFax" }, shippedOrder.Take(3));
            Assert.Equal(shippedOrder, shipped.Tiles.Select(t => t.SortId));
            Assert.Equal(SortType.Default, shipped.SortType);

            // The user hides SmartTasks (at index 1) and keeps the others in order.
            var shown = new SortedTiles(shipped);
            // The hidden map is keyed by the tile's index in the shipped list, so UpdateTiles can
            // put each hidden tile back where it was.
            var hidden = new Dictionary<int, FunctionTile> { { 1, shown.Tiles[1] } };
            shown.Tiles.RemoveAt(1);
            Assert.True(shown.Tiles[0].IsToggleEnabled);
            // After removing index 1, PrinterSettings sits at index 0; its toggle is switched off
            // so the reload can show that the change was saved.
            shown.Tiles[0].IsToggleEnabled = false;
            Assert.True(await AppDelegate.ApplicationCapabilities.UpdateTiles(shipped, shown, hidden));

            var reloaded = await (await LoadCapabilities()).GetSortedTiles();
            // The reloaded list holds every shipped tile in shipped order, the hidden SmartTasks
            // included, and keeps the toggle change.
            Assert.Equal(shippedOrder, reloaded.Tiles.Select(t => t.SortId));
            Assert.False(reloaded.GetTile("PrinterSettings").IsToggleEnabled);

            // Tiles can't be added by an update.
            var added = new SortedTiles(reloaded);
            added.Tiles.Add(new FunctionTile("Scan", true));
            // A tile absent from the original makes UpdateTiles return false; no hidden map is
            // passed.
            Assert.False(await AppDelegate.ApplicationCapabilities.UpdateTiles(reloaded, added, null));
            await AppDelegate.AppStorage.SaveList<SortedTiles>("SortedTiles.xml", new List<SortedTiles>());
        }

        [Fact]
        public async Task TwoAdjacentHiddenTilesAreSavedInPlace()
        {
            await AppDelegate.AppStorage.SaveList<SortedTiles>("SortedTiles.xml", new List<SortedTiles>());
            var shipped = await AppDelegate.ApplicationCapabilities.GetSortedTiles();

            // The user hides Scan and PrintDocuments (at 6 and 7), the two before the last tile.
            var shown = new SortedTiles(shipped);
            // Both keys are indices in the 9-tile shipped list. Reinserting at 6 and then at 7
            // into the 7 remaining tiles rebuilds the original order, which the reload must match
            // exactly.
            var hidden = new Dictionary<int, FunctionTile> { { 6, shown.Tiles[6] }, { 7, shown.Tiles[7] } };
            shown.Tiles.RemoveRange(6, 2);
            Assert.True(await AppDelegate.ApplicationCapabilities.UpdateTiles(shipped, shown, hidden));

            var reloaded = await (await LoadCapabilities()).GetSortedTiles();
            Assert.Equal(shipped.Tiles.Select(t => t.SortId), reloaded.Tiles.Select(t => t.SortId));
            await AppDelegate.AppStorage.SaveList<SortedTiles>("SortedTiles.xml", new List<SortedTiles>());
        }

        [Fact]
        public async Task CommandsComeFromTheExtensionXmlAndRun()
        {
            var items = await AppDelegate.ApplicationCapabilities.GetSupportedAppItems();
            // The supported items must number exactly the enabled items across all groups.
            Assert.Equal(AppDelegate.ApplicationCapabilities.AppItems.Groups.SelectMany(g => g.GroupedItems).Count(i => i.IsEnabled), items.Count);

            // Exactly one extension capability is loaded, and it supplies the home commands.
            var home = Assert.Single(AppDelegate.ApplicationCapabilities.ExtensionCapabilities);
            var command = home.Commands.Single(c => c.KeyName == "SmartTasks");
            Assert.Equal(PageId.SmartTasks, command.CommandPageType);
            Assert.Equal("smart_tasks", command.AnalyticsLabel);
            Assert.False(string.IsNullOrEmpty(home.ResourceInstance.GetString(command.DisplayNameResId)));

            object executed = null;
            command.ExecuteCallbackEvent += (sender, e) => executed = sender;
            // Raising the callback passes the command itself as sender, which is what handlers
            // identify it by.
            command.InvokeExecuteCallBackEvent(EventArgs.Empty);
            Assert.Same(command, executed);
        }

        [Fact]
        public void HelpItemsComeFromTheirResources()
        {
            var help = new HelpContentViewModel();

            Assert.Equal(PageId.HelpContentGroupPage, help.ThisPageId);
            // Five help items, each with a non-empty title and subtitle, the last opening
            // ScanHelp.
            Assert.Equal(5, help.HelpItems.Count);
            Assert.All(help.HelpItems, item => Assert.False(string.IsNullOrEmpty(item.Title) || string.IsNullOrEmpty(item.SubTitle)));
            Assert.Equal(PageId.ScanHelp, help.HelpItems.Last().PageName);
        }
    }
}
