// Stand-in for the Mac's screen, mouse and keyboard: each line of standard input is one user action on
// the frontmost window (a sheet before its window, the last shown window before the others), carried
// out on the main loop once the program is idle:
//   show                      writes the window: its title, toolbar, visible views (kind, name, text) and menu
//   click <title or name>     a button, segment, toolbar item, menu item or the controller's [Action] method;
//                             "close" closes a second window
//   type <name> <text>        sets a text field's value and raises its change events
//   choose <popup> <item>     selects a popup's item and runs its action
//   select <table> <row>      selects a table's row (numbered from 1 as show numbers them), or a
//                             collection view's item (numbered from 1 in the order shown)
// An alert takes the next line as the button to press. The end of input quits.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Foundation;

namespace AppKit
{
    /// <summary>
    /// A reader thread copies standard input into a blocking queue that both the driver thread and
    /// ReadLine take from, so an alert's answer is whichever line comes next. The driver waits up
    /// to 60 seconds for a first window. It then repeatedly hands Describe to WaitUntilIdle, takes
    /// a line and sends its Execute to the main loop. At the end of input it posts Terminate,
    /// unless the loop has begun a new run.
    /// </summary>
    internal static class StandInScreen
    {
        private static BlockingCollection<string> _lines;

        public static bool IsRunning => _lines != null && NSApplication.MainLoop.IsRunning;

        public static void Start(NSApplication app, TextReader input)
        {
            var lines = new BlockingCollection<string>();
            _lines = lines;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true };
            var loop = NSApplication.MainLoop;
            var run = loop.Generation;
            // The driver serves this run of the loop only; a run ended meanwhile leaves it.
            bool Running() => loop.IsRunning && loop.Generation == run;
            var driver = new Thread(() =>
            {
                var start = DateTime.UtcNow;
                while (Running() && app.Windows.Length == 0 && DateTime.UtcNow - start < TimeSpan.FromSeconds(60))
                {
                    Thread.Sleep(50);
                }
                while (Running())
                {
                    loop.WaitUntilIdle(TimeSpan.FromSeconds(30), () => Describe(app));
                    // TryTake with an infinite timeout blocks until a line arrives. It gives false
                    // only once the reader has completed adding and the queue is empty, which ends
                    // the loop.
                    if (!lines.TryTake(out var action, Timeout.Infinite) || !Running())
                    {
                        break;
                    }
                    loop.Send(() => Execute(app, action));
                }
                if (Running())
                {
                    loop.WaitUntilIdle(TimeSpan.FromSeconds(30), () => Describe(app));
                    loop.Post(() =>
                    {
                        if (loop.Generation == run)
                        {
                            app.Terminate(app);
                        }
                    });
                }
            }) { IsBackground = true };
            reader.Start();
            driver.Start();
        }

        /// <summary>
        /// The next input line, for an alert's answer; null at the end of input.
        /// </summary>
        public static string ReadLine()
        {
            return _lines.TryTake(out var line, Timeout.Infinite) ? line : null;
        }

        private static void Execute(NSApplication app, string line)
        {
            // The line splits into at most two words: the action, and the rest kept whole so that
            // text or titles may hold spaces. For example, "type name Ann Lee" gives rest "name
            // Ann Lee", then typed[0] "name" and typed[1] "Ann Lee".
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "show":
                        Console.Out.Write(Describe(app));
                        break;
                    case "click":
                        Click(app, rest);
                        break;
                    case "type":
                        var typed = rest.Split(' ', 2);
                        Find<NSTextField>(app, typed[0]).Type(typed.Length > 1 ? typed[1] : string.Empty);
                        break;
                    case "choose":
                        Choose(app, rest);
                        break;
                    case "select":
                        var selected = rest.Split(' ', 2);
                        if (FrontViews(app).OfType<NSCollectionView>().FirstOrDefault(v => Matches(v.Identifier, selected[0])) is NSCollectionView collection)
                        {
                            // Input numbers rows and items from 1, so "select list 3" selects
                            // index 2. A collection view with that name is tried before a table.
                            collection.UserSelect(int.Parse(selected[1]) - 1);
                            break;
                        }
                        Find<NSTableView>(app, selected[0]).UserSelect(int.Parse(selected[1]) - 1);
                        break;
                    default:
                        Console.Out.WriteLine($"? {words[0]}: the actions are show, click, type, choose and select");
                        break;
                }
            }
            catch (ScreenException e)
            {
                Console.Out.WriteLine("? " + e.Message);
            }
            catch (FormatException)
            {
                Console.Out.WriteLine("? " + line + ": the row is a number");
            }
            Console.Out.Flush();
        }

        private static NSWindow FrontWindow(NSApplication app) => app.Windows.LastOrDefault();

        /// <summary>
        /// The views the user acts on: the front sheet's, else the front window's.
        /// </summary>
        private static IEnumerable<NSView> FrontViews(NSApplication app)
        {
            var root = app.FrontSheet?.View ?? FrontWindow(app)?.ContentView;
            return root?.VisibleTree() ?? Enumerable.Empty<NSView>();
        }

        private static IEnumerable<NSViewController> FrontControllers(NSApplication app)
        {
            IEnumerable<NSViewController> Tree(NSViewController c) => c == null ? Enumerable.Empty<NSViewController>() : new[] { c }.Concat(c.ChildViewControllers.SelectMany(Tree));
            return Tree(app.FrontSheet ?? FrontWindow(app)?.ContentViewController);
        }

        /// <summary>
        /// An exact identifier match wins over a case-insensitive one. With neither, the
        /// ScreenException becomes a "?" line in Execute.
        /// </summary>
        private static T Find<T>(NSApplication app, string name) where T : NSView
        {
            return FrontViews(app).OfType<T>().FirstOrDefault(v => v.Identifier == name)
                ?? FrontViews(app).OfType<T>().FirstOrDefault(v => string.Equals(v.Identifier, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ScreenException($"no {typeof(T).Name} named {name} here");
        }

        private static bool Matches(string candidate, string wanted)
        {
            return !string.IsNullOrEmpty(candidate) && string.Equals(candidate.Trim(), wanted, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tries buttons, then segments, then the toolbar and main menu (skipped while a sheet is
        /// in front), then the front controllers' [Action] methods, and last "close". Only the
        /// first match is acted on.
        /// </summary>
        private static void Click(NSApplication app, string name)
        {
            var views = FrontViews(app).ToList();
            var button = views.OfType<NSButton>().FirstOrDefault(b => b.Identifier == name)
                ?? views.OfType<NSButton>().FirstOrDefault(b => Matches(b.Identifier, name) || Matches(b.Title, name));
            if (button != null)
            {
                if (!button.Enabled)
                {
                    throw new ScreenException(name + " is disabled");
                }
                button.PerformClick(button);
                return;
            }
            foreach (var segments in views.OfType<NSSegmentedControl>())
            {
                var index = Enumerable.Range(0, (int)segments.SegmentCount).FirstOrDefault(i => Matches(segments.GetLabel(i), name), -1);
                if (index >= 0 && segments.Enabled)
                {
                    segments.SelectedSegment = index;
                    segments.OnActivated();
                    return;
                }
            }
            if (app.FrontSheet == null)
            {
                var item = FrontWindow(app)?.Toolbar?.Items.FirstOrDefault(i => Matches(i.Label, name) || Matches(i.Identifier, name));
                if (item != null)
                {
                    item.Click();
                    return;
                }
                var menuItem = MenuItems(app.MainMenu).FirstOrDefault(i => Matches(i.Title, name));
                if (menuItem != null)
                {
                    menuItem.Click();
                    return;
                }
            }
            foreach (var controller in FrontControllers(app))
            {
                var action = controller.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.GetCustomAttribute<ActionAttribute>() is ActionAttribute a && (Matches(m.Name, name) || Matches(a.Selector.TrimEnd(':'), name)));
                if (action != null)
                {
                    action.Invoke(controller, new object[] { null });
                    return;
                }
            }
            var window = FrontWindow(app);
            if (app.FrontSheet == null && Matches("close", name) && window != null && window != app.MainWindow)
            {
                window.PerformClose(null);
                return;
            }
            throw new ScreenException("nothing to click named " + name);
        }

        private static void Choose(NSApplication app, string rest)
        {
            var words = rest.Split(' ', 2);
            var popup = Find<NSPopUpButton>(app, words[0]);
            var title = words.Length > 1 ? words[1].Trim() : string.Empty;
            var index = Array.FindIndex(popup.ItemTitles(), t => Matches(t, title));
            if (index < 0)
            {
                throw new ScreenException($"{words[0]} has no item {title}");
            }
            if (!popup.Enabled)
            {
                throw new ScreenException(words[0] + " is disabled");
            }
            popup.SelectItem(index);
            popup.OnActivated();
        }

        private static IEnumerable<NSMenuItem> MenuItems(NSMenu menu)
        {
            return menu == null ? Enumerable.Empty<NSMenuItem>() : menu.Items.Where(i => !i.Hidden).SelectMany(i => new[] { i }.Concat(MenuItems(i.Submenu)));
        }

        private static string Describe(NSApplication app)
        {
            var text = new StringBuilder();
            var window = FrontWindow(app);
            if (window == null)
            {
                return "no window\n";
            }
            text.Append(app.FrontSheet != null ? $"sheet over \"{window.Title}\"\n" : $"window \"{window.Title}\"\n");
            if (app.FrontSheet == null && window.Toolbar != null)
            {
                text.Append("toolbar: ").Append(string.Join(" ", window.Toolbar.Items.Where(i => i.Label.Length > 0).Select(i => i.Enabled ? $"[{i.Label}]" : $"({i.Label})"))).Append('\n');
            }
            Describe(app.FrontSheet?.View ?? window.ContentView, 1, text);
            if (app.FrontSheet == null && app.MainMenu != null)
            {
                text.Append("menu: ").Append(string.Join(" ", MenuItems(app.MainMenu).Where(i => i.Submenu == null).Select(i => i.Enabled ? $"[{i.Title}]" : $"({i.Title})"))).Append('\n');
            }
            return text.ToString();
        }

        private static void Describe(NSView view, int depth, StringBuilder text)
        {
            if (view.Hidden)
            {
                return;
            }
            text.Append(' ', depth * 2).Append(view.ScreenKind);
            if (!string.IsNullOrEmpty(view.Identifier))
            {
                text.Append(' ').Append(view.Identifier);
            }
            if (!string.IsNullOrEmpty(view.ScreenText))
            {
                text.Append(" \"").Append(view.ScreenText.Replace("\n", " ")).Append('"');
            }
            if (view is NSControl control && !control.Enabled)
            {
                text.Append(" (disabled)");
            }
            else if (view.AlphaValue < 1)
            {
                text.Append(" (greyed)");
            }
            text.Append('\n');
            if (view is NSTableView table)
            {
                for (var row = 0; row < table.RowCount; row++)
                {
                    text.Append(' ', depth * 2 + 2).Append(row + 1).Append(row == table.SelectedRow ? "* " : "  ").Append(table.RowText(row)).Append('\n');
                }
            }
            foreach (var subview in view.Subviews)
            {
                Describe(subview, depth + 1, text);
            }
        }

        private class ScreenException : Exception
        {
            public ScreenException(string message)
                : base(message)
            {
            }
        }
    }
}
