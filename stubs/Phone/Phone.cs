// The console phone: does the host's part for the app. It starts the app as the phone does,
// shows what the screen holds and turns typed commands into a user's touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Live.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace WindowsPhone
{
    public class Phone
    {
        private readonly TextWriter output;
        private readonly StringBuilder said = new StringBuilder();

        public Phone(TextWriter output)
        {
            this.output = output;
            PhoneHost.MessageBoxShown = ShowMessage;
            PhoneHost.Reported = Say;
        }

        // Answers ("ok" / "cancel") for the next message boxes with two buttons.
        public Queue<string> Answers { get; } = new Queue<string>();

        // Asked for an answer when none is queued (the console reads the next line).
        public Func<string> ReadAnswer { get; set; }

        public PhoneApplicationFrame Frame { get; private set; }

        public PhoneApplicationPage Page
        {
            get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; }
        }

        // Starts the app at a URI (its first page by default), as the phone does.
        public string Start(string uri = "/MainPage.xaml")
        {
            said.Clear();
            // The culture is fixed to en-US with 12-hour times, whatever the host's region, where
            // a real phone follows the user's region settings.
            var region = new CultureInfo("en-US");
            region.DateTimeFormat.LongTimePattern = "h:mm:ss tt";
            region.DateTimeFormat.ShortTimePattern = "h:mm tt";
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = region;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = region;
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            PhoneHost.Reset();
            PhoneHost.Run(() =>
            {
                var app = new DogManager.App();
                Frame = app.RootFrame;
                Frame.Navigate(new Uri(uri, UriKind.Relative));
            });
            PhoneHost.Pump();
            return said.ToString();
        }

        // Carries out one command of the table in DESIGN.md and returns what the phone said.
        public string Touch(string command)
        {
            said.Clear();
            string[] words = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : "";
            string rest = words.Length > 1 ? command.Trim().Substring(command.Trim().IndexOf(' ') + 1) : "";
            if (verb == "open" || verb == "tile" || verb == "tiles" || verb == "ok" || verb == "cancel")
            {
                return Host(verb, rest);
            }
            if (PhoneHost.IsClosed || Page == null)
            {
                Say("the app is not running: open it first");
                return said.ToString();
            }
            Action touch;
            try
            {
                touch = Resolve(verb, words, rest);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException || ex is InvalidOperationException)
            {
                Say("can't do that: " + ex.Message);
                return said.ToString();
            }
            PhoneHost.Run(touch);
            PhoneHost.Pump();
            return said.ToString();
        }

        // The touches that the phone itself answers, whether the app runs or not.
        private string Host(string verb, string rest)
        {
            switch (verb)
            {
                case "open":
                    return Start(rest);
                case "tile":
                    int index;
                    if (!int.TryParse(rest, out index) || index < 0 || index >= ShellTile.ActiveTiles.Count())
                    {
                        Say("no tile " + rest);
                        return said.ToString();
                    }
                    return Start(ShellTile.ActiveTiles.ElementAt(index).NavigationUri.OriginalString);
                case "tiles":
                    Tiles();
                    break;
                default:
                    Say("no message box is open");
                    break;
            }
            return said.ToString();
        }

        // Finds what the touch is aimed at; a name, row or item that is not there throws here,
        // before the app is touched.
        private Action Resolve(string verb, string[] words, string rest)
        {
            string name = words.Length > 1 ? words[1] : "";
            switch (verb)
            {
                case "show":
                    return () => Say(Show());
                case "tap":
                    if (words.Length > 2)
                    {
                        int row = int.Parse(words[2]);
                        var list = Find<ItemsControl>(name);
                        FrameworkElement tapped = list.Rows[row];
                        return () =>
                        {
                            (list as Selector)?.Select(row);
                            tapped.RaiseTap();
                        };
                    }
                    return Tap(Find<UIElement>(name));
                case "select":
                    {
                        var list = Find<Selector>(name);
                        int row = int.Parse(words[2]);
                        if (row < 0 || row >= list.Items.Count)
                        {
                            throw new ArgumentException(name + " has no row " + row);
                        }
                        return () => list.Select(row);
                    }
                case "hold":
                    return Hold(Find<ItemsControl>(name).Rows[int.Parse(words[2])], string.Join(" ", words.Skip(3)));
                case "type":
                    {
                        var box = Find<TextBox>(name);
                        string text = rest.Length > name.Length ? rest.Substring(name.Length + 1) : "";
                        return () =>
                        {
                            box.RaiseGotFocus();
                            // The whole text is set at once, so TextChanged is raised once, where
                            // typing on a phone raises it after each key.
                            box.Text = text;
                            box.SelectionStart = text.Length;
                            box.RaiseLostFocus();
                        };
                    }
                case "pick":
                    {
                        var picker = Find<ListPicker>(name);
                        string value = rest.Length > name.Length ? rest.Substring(name.Length + 1) : "";
                        object item = picker.Items.Cast<object>().FirstOrDefault(i => i.ToString() == value);
                        if (item == null)
                        {
                            throw new ArgumentException(name + " has no item " + value);
                        }
                        return () =>
                        {
                            picker.SelectedItem = item;
                            picker.RaiseLostFocus();
                        };
                    }
                case "date":
                    {
                        var picker = Find<DatePicker>(name);
                        DateTime value = DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        return () =>
                        {
                            picker.RaiseLostFocus();
                            Frame.Pick(() => picker.Value = value);
                        };
                    }
                case "pan":
                    {
                        Panorama panorama = Page.FindNames().Values.OfType<Panorama>().First();
                        int pane = int.Parse(name);
                        if (pane < 0 || pane >= panorama.Items.Count)
                        {
                            throw new ArgumentException("the panorama has no pane " + pane);
                        }
                        return () => panorama.Pan(pane);
                    }
                case "bar":
                case "menu":
                    {
                        IList items = verb == "bar" ? Page.ApplicationBar.Buttons : Page.ApplicationBar.MenuItems;
                        var item = (ApplicationBarMenuItem)items[int.Parse(name)];
                        if (!item.IsEnabled)
                        {
                            throw new ArgumentException(item.Text + " is off");
                        }
                        return item.RaiseClick;
                    }
                case "back":
                    return Frame.BackKey;
                default:
                    throw new ArgumentException("unknown command " + verb);
            }
        }

        private T Find<T>(string name) where T : class
        {
            T found = Page.FindName(name) as T;
            if (found == null)
            {
                throw new ArgumentException("the page has no " + typeof(T).Name + " " + name);
            }
            if (Hidden(found as UIElement))
            {
                throw new ArgumentException(name + " is hidden");
            }
            return found;
        }

        private Action Tap(UIElement element)
        {
            var control = element as Control;
            if (control != null && !control.IsEnabled)
            {
                throw new ArgumentException(control.Name + " is off");
            }
            if (element is ToggleSwitch)
            {
                return ((ToggleSwitch)element).Toggle;
            }
            if (element is SignInButton)
            {
                return ((SignInButton)element).Press;
            }
            if (element is ButtonBase)
            {
                return ((ButtonBase)element).RaiseClick;
            }
            return () =>
            {
                element.RaiseMouseDownUp();
                element.RaiseTap();
            };
        }

        private Action Hold(FrameworkElement row, string header)
        {
            ContextMenu menu = Tree(row).Select(e => ContextMenuService.GetContextMenu(e)).FirstOrDefault(m => m != null);
            if (menu == null)
            {
                throw new ArgumentException("the row has no context menu");
            }
            MenuItem item = menu.Items.OfType<MenuItem>().FirstOrDefault(i => (i.Header ?? "").ToString() == header);
            if (item == null)
            {
                throw new ArgumentException("the context menu has no item " + header);
            }
            return () =>
            {
                menu.Open();
                item.RaiseClick();
            };
        }

        private void Tiles()
        {
            int i = 0;
            foreach (ShellTile tile in ShellTile.ActiveTiles)
            {
                Say("[" + i++ + "] " + tile.Data.Title + " → " + tile.NavigationUri.OriginalString);
            }
            if (i == 0)
            {
                Say("no tiles");
            }
        }

        // What the screen holds: each named element with its value, list rows, the app bar.
        public string Show()
        {
            var text = new StringBuilder();
            PhoneApplicationPage page = Page;
            text.AppendLine("page " + page.GetType().FullName);
            foreach (var named in page.FindNames())
            {
                string value = Describe(named.Value);
                if (value == null)
                {
                    continue;
                }
                var element = (UIElement)named.Value;
                if (Hidden(element))
                {
                    value += " (hidden)";
                }
                if (element is Control && !((Control)element).IsEnabled)
                {
                    value += " (off)";
                }
                text.AppendLine("  " + named.Key + ": " + value);
                var list = named.Value as ItemsControl;
                if (list != null && !(list is ListPicker) && !(list is Panorama))
                {
                    for (int i = 0; i < list.Rows.Count; i++)
                    {
                        bool selected = list is Selector && ((Selector)list).SelectedIndex == i;
                        text.AppendLine("    [" + i + "]" + (selected ? "*" : "") + " " + RowText(list.Rows[i]));
                    }
                }
            }
            IApplicationBar bar = page.ApplicationBar;
            if (bar != null)
            {
                text.AppendLine("  bar: " + Items(bar.Buttons));
                if (bar.MenuItems.Count > 0)
                {
                    text.AppendLine("  menu: " + Items(bar.MenuItems));
                }
            }
            return text.ToString().TrimEnd();
        }

        private static string Items(IList items)
        {
            return string.Join(", ", items.Cast<ApplicationBarMenuItem>().Select((b, i) => "[" + i + "] " + b.Text + (b.IsEnabled ? "" : " (off)")));
        }

        private static string Describe(object element)
        {
            if (element is TextBlock)
            {
                return ((TextBlock)element).Text;
            }
            if (element is TextBox)
            {
                return "[" + ((TextBox)element).Text + "]";
            }
            if (element is ListPicker)
            {
                return "picked " + ((ListPicker)element).SelectedItem;
            }
            if (element is DatePicker)
            {
                DateTime? value = ((DatePicker)element).Value;
                return "date " + (value.HasValue ? value.Value.ToShortDateString() : "none");
            }
            if (element is ToggleSwitch)
            {
                var toggle = (ToggleSwitch)element;
                return toggle.Content + (toggle.IsChecked == true ? " (on)" : " (unchecked)");
            }
            if (element is Panorama)
            {
                return "pane " + ((Panorama)element).SelectedIndex;
            }
            if (element is PanoramaItem)
            {
                return "pane " + ((PanoramaItem)element).Header;
            }
            if (element is ItemsControl)
            {
                return ((ItemsControl)element).Items.Count + " rows";
            }
            if (element is SignInButton)
            {
                return "sign-in button";
            }
            if (element is ContentControl && !(element is ScrollViewer))
            {
                return "(" + ((ContentControl)element).Content + ")";
            }
            if (element is Image)
            {
                return "image " + ((Image)element).Source;
            }
            if (element is ProgressBar)
            {
                return "progress";
            }
            return null;
        }

        private static bool Hidden(UIElement element)
        {
            for (DependencyObject e = element; e != null; e = (e as FrameworkElement)?.Parent)
            {
                if (((UIElement)e).Visibility == Visibility.Collapsed)
                {
                    return true;
                }
            }
            return false;
        }

        private static string RowText(FrameworkElement row)
        {
            return string.Join(" | ", Tree(row).OfType<TextBlock>().Where(t => !Hidden(t) && t.Text.Length > 0).Select(t => t.Text));
        }

        private static IEnumerable<FrameworkElement> Tree(FrameworkElement element)
        {
            yield return element;
            IEnumerable<object> children = Enumerable.Empty<object>();
            if (element is Panel)
            {
                children = ((Panel)element).Children;
            }
            else if (element is ContentControl)
            {
                children = new[] { ((ContentControl)element).Content };
            }
            else if (element is UserControl)
            {
                children = new[] { ((UserControl)element).Content };
            }
            else if (element is Border)
            {
                children = new[] { ((Border)element).Child };
            }
            foreach (FrameworkElement child in children.OfType<FrameworkElement>())
            {
                foreach (FrameworkElement descendant in Tree(child))
                {
                    yield return descendant;
                }
            }
        }

        private MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button)
        {
            Say("message box" + (string.IsNullOrEmpty(caption) ? "" : " [" + caption + "]") + ": " + text);
            // A box with only OK returns OK at once, where MessageBox.Show on the phone waits
            // until the user dismisses it.
            if (button == MessageBoxButton.OK)
            {
                return MessageBoxResult.OK;
            }
            string answer = Answers.Count > 0 ? Answers.Dequeue() : ReadAnswer?.Invoke();
            Say("  (ok / cancel) " + (answer ?? "no answer: cancel").Trim());
            return answer != null && answer.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        private void Say(string text)
        {
            said.AppendLine(text);
            output.WriteLine(text);
        }
    }
}
