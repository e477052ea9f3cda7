// Stand-in for the Android device: starts the app as the Android activity's
// LoadApplication(new App()) does, prints the page on screen as text after each command, and
// takes typed commands in place of touches (see README.md).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;
using System.Threading;
using Rg.Plugins.Popup.Services;
using WelroBex;
using Xamarin.Forms;

namespace AndroidHost
{
    static class Program
    {
        static readonly BlockingCollection<string> input = new BlockingCollection<string>();

        static void Main()
        {
            Platform.Init();
            new Thread(() =>
            {
                string typed;
                while ((typed = Console.ReadLine()) != null)
                    input.Add(typed);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();
            // Only the App is constructed here. Nothing starts the lifecycle that LoadApplication
            // and the activity's start set off on Android, so the app's OnStart, OnSleep and
            // OnResume are not called.
            new App();
            Show();
            string line;
            while ((line = NextLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    return;
                try
                {
                    if (!Platform.Answer(line))
                        Run(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + (ex.InnerException ?? ex).Message);
                }
                Settle();
                Show();
            }
        }

        /// <summary>The next typed line, the main thread running what it is handed meanwhile; null at the end of input.</summary>
        static string NextLine()
        {
            string line;
            while (!input.TryTake(out line))
            {
                if (input.IsCompleted)
                    return null;
                Platform.Pump(50);
            }
            return line;
        }

        static void Run(string line)
        {
            string[] words = line.Split(' ', 2);
            string arg = words.Length > 1 ? words[1] : "";
            string[] args = arg.Split(' ', 2);
            Page top = Platform.TopLevelPage();
            Page page = Platform.ScreenPage();
            switch (words[0])
            {
                case "show":
                case "":
                    break;
                case "type":
                    ((InputView)Find(page, args[0])).Text = args.Length > 1 ? args[1] : "";
                    break;
                case "click":
                    ((Button)Find(page, arg)).SendClicked();
                    break;
                case "tap":
                    Element element = Find(page, arg);
                    while (element != null && !(element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                        element = element.Parent;
                    var tapped = (View)element ?? throw new InvalidOperationException("nothing to tap at " + arg);
                    tapped.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(tapped);
                    break;
                case "toggle":
                    var toggle = (Switch)Find(page, arg);
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "pick":
                    ((Picker)Find(page, args[0])).SelectedIndex = int.Parse(args[1]);
                    break;
                case "row":
                    TapRow((ListView)Find(page, args[0]), int.Parse(args[1]));
                    break;
                case "search":
                    ((SearchBar)Find(page, arg)).OnSearchButtonPressed();
                    break;
                case "tab":
                    var tabs = (TabbedPage)page.Parent;
                    tabs.CurrentPage = tabs.Children[int.Parse(arg)];
                    break;
                case "menu":
                    ((MasterDetailPage)top).IsPresented = true;
                    break;
                case "back":
                    // The result of SendBackButtonPressed is ignored, so an unhandled back press
                    // leaves the app running here. On Android the activity would fall back to its
                    // own back handling and close.
                    top.SendBackButtonPressed();
                    break;
                case "js":
                    Views(page, true).OfType<HybridWebView>().Last().InvokeAction(arg);
                    break;
                default:
                    Console.WriteLine("commands: type NAME TEXT, click NAME|TEXT, tap NAME|TEXT, toggle NAME, pick NAME INDEX, row NAME INDEX, search NAME, tab INDEX, menu, back, js TEXT, show, quit");
                    break;
            }
        }

        /// <summary>Waits, a few seconds at most, while a popup is open or the page shows it is busy.</summary>
        static void Settle()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Platform.Pump(100);
            while (clock.Elapsed.TotalSeconds < 5 && !Platform.HasPendingAlert
                && (PopupNavigation.Instance.PopupStack.Count > 0
                    || Views(Platform.ScreenPage(), false).OfType<ActivityIndicator>().Any(a => a.IsRunning)))
                Platform.Pump(50);
        }

        static void TapRow(ListView list, int index)
        {
            if (!list.IsGroupingEnabled)
            {
                list.NotifyRowTapped(index, null);
                return;
            }
            int group = 0;
            foreach (IEnumerable rows in list.ItemsSource)
            {
                int count = rows.Cast<object>().Count();
                if (index < count)
                {
                    list.NotifyRowTapped(group, index, null);
                    return;
                }
                index -= count;
                group++;
            }
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>An x:Name first, then a field or property of the page, then the first view showing that text.</summary>
        static Element Find(Page page, string name)
        {
            if (Xamarin.Forms.Internals.NameScope.GetNameScope(page) != null && page.FindByName(name) is Element named)
                return named;
            var byMember = Names(page).FirstOrDefault(n => n.Value == name).Key;
            if (byMember != null)
                return byMember;
            return Views(page, false).FirstOrDefault(v => Text(v) == name) ?? throw new InvalidOperationException("no view " + name);
        }

        /// <summary>The fields and properties of the page and the pages holding it that hold views, XAML's x:Name fields among them.</summary>
        static Dictionary<Element, string> Names(Page page)
        {
            var names = new Dictionary<Element, string>();
            for (Element owner = page; owner is Page; owner = owner.Parent)
                for (Type type = owner.GetType(); type.Assembly != typeof(Page).Assembly; type = type.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    var members = type.GetFields(flags).Where(f => !f.Name.StartsWith("<")).Select(f => (f.Name, Value: f.GetValue(owner)))
                        .Concat(type.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0).Select(p => (p.Name, Value: p.GetValue(owner))));
                    foreach (var member in members)
                        if (member.Value is Element element && !names.ContainsKey(element))
                            names[element] = member.Name;
                }
            return names;
        }

        /// <summary>The views inside the element, with hidden ones when asked; a hybrid web view loads its page even when hidden.</summary>
        static IEnumerable<Element> Views(Element element, bool hidden)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (child is VisualElement visual && !visual.IsVisible && !hidden && !(child is HybridWebView))
                    continue;
                yield return child;
                if (!(child is ListView))
                    foreach (Element inner in Views(child, hidden))
                        yield return inner;
            }
        }

        static string Text(Element view)
        {
            switch (view)
            {
                case Label label: return label.Text;
                case Button button: return button.Text;
                case InputView input: return input.Text;
                default: return null;
            }
        }

        static void Show()
        {
            Page top = Platform.TopLevelPage();
            Page page = Platform.ScreenPage();
            Console.WriteLine("== " + (top is Rg.Plugins.Popup.Pages.PopupPage ? "popup " : "") + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + " ==");
            if (page.Parent is TabbedPage tabs)
                Console.WriteLine("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == page ? "[" + c.Title + "]" : c.Title)));
            var names = Names(page);
            foreach (Element view in Views(page, false))
            {
                names.TryGetValue(view, out string name);
                string state = State(view);
                if (view is VisualElement visual && !visual.IsEnabled)
                    state += " disabled";
                if (state != null || name != null)
                    Console.WriteLine(view.GetType().Name + (name == null ? "" : " " + name) + (state == null ? "" : ": " + state));
            }
            Console.WriteLine("> ");
        }

        static string State(Element view)
        {
            switch (view)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : Quote(label.Text);
                case Button button:
                    return Quote(button.Text) + (button.BackgroundColor == Color.Default ? "" : " " + button.BackgroundColor.ToHex());
                case Entry entry:
                    return Quote(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text) + (string.IsNullOrEmpty(entry.Text) ? " (" + entry.Placeholder + ")" : "");
                case SearchBar search:
                    return Quote(search.Text) + " (" + search.Placeholder + ")";
                case Switch toggle:
                    return toggle.IsToggled ? "on" : "off";
                case Picker picker:
                    return "[" + string.Join(", ", picker.Items) + "] selected " + picker.SelectedIndex;
                case WebView web:
                    return (web.Source as UrlWebViewSource)?.Url;
                case HybridWebView hybrid:
                    return hybrid.Uri + (hybrid.IsVisible ? "" : " (hidden)");
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? "running" : null;
                case ListView list:
                    return Rows(list);
                default:
                    return null;
            }
        }

        static string Quote(string text)
        {
            return "\"" + text + "\"";
        }

        static string Rows(ListView list)
        {
            var lines = new List<string>();
            int index = 0;
            IEnumerable groups = list.IsGroupingEnabled ? list.ItemsSource : new[] { list.ItemsSource };
            foreach (object group in groups ?? new object[0])
            {
                if (list.IsGroupingEnabled && list.GroupHeaderTemplate != null)
                    lines.Add("  # " + CellText(list.GroupHeaderTemplate, group));
                else if (list.IsGroupingEnabled && list.GroupDisplayBinding is Binding binding)
                    lines.Add("  # " + group.GetType().GetProperty(binding.Path)?.GetValue(group));
                foreach (object item in (IEnumerable)group ?? new object[0])
                    lines.Add("  [" + index++ + "] " + (list.ItemTemplate == null ? item.ToString() : CellText(list.ItemTemplate, item)));
            }
            return "\n" + string.Join("\n", lines);
        }

        static string CellText(DataTemplate template, object item)
        {
            var cell = (Cell)template.CreateContent();
            cell.BindingContext = item;
            switch (cell)
            {
                case TextCell text:
                    return text.Text;
                case ViewCell viewCell:
                    return string.Join(" | ", new[] { viewCell.View }.Concat(Views(viewCell.View, false)).OfType<Label>().Select(l => l.Text?.Trim()).Where(t => !string.IsNullOrEmpty(t)));
                default:
                    return item.ToString();
            }
        }
    }
}
