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

        public bool IsClosed
        {
            get { return PhoneHost.IsClosed; }
        }

        public PhoneApplicationFrame Frame { get; private set; }

        public PhoneApplicationPage Page
        {
            get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; }
        }

        // Starts the app at a URI (its first page by default), as the phone does.
        public string Start(string uri = "/MainPage.xaml")
        {
            said.Clear();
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
            switch (verb)
            {
                case "open":
                    return Start(rest);
                case "tiles":
                    Tiles();
                    return said.ToString();
                case "tile":
                    return Start(ShellTile.ActiveTiles.ElementAt(int.Parse(rest)).NavigationUri.OriginalString);
                case "ok":
                case "cancel":
                    Answers.Enqueue(verb);
                    return said.ToString();
            }
            if (IsClosed || Page == null)
            {
                Say("the app is not running: open it first");
                return said.ToString();
            }
            PhoneHost.Run(() => Do(verb, words, rest));
            PhoneHost.Pump();
            return said.ToString();
        }

        private void Do(string verb, string[] words, string rest)
        {
            switch (verb)
            {
                case "show":
                    Say(Show());
                    break;
                case "tap":
                    if (words.Length > 2)
                    {
                        int row = int.Parse(words[2]);
                        var list = Find<ItemsControl>(words[1]);
                        (list as Selector)?.Select(row);
                        list.Rows[row].RaiseTap();
                    }
                    else
                    {
                        Tap(Find<UIElement>(words[1]));
                    }
                    break;
                case "select":
                    Find<Selector>(words[1]).Select(int.Parse(words[2]));
                    break;
                case "hold":
                    Hold(Find<ItemsControl>(words[1]).Rows[int.Parse(words[2])], string.Join(" ", words.Skip(3)));
                    break;
                case "type":
                    {
                        var box = Find<TextBox>(words[1]);
                        string text = rest.Length > words[1].Length ? rest.Substring(words[1].Length + 1) : "";
                        box.RaiseGotFocus();
                        box.Text = text;
                        box.SelectionStart = text.Length;
                        box.RaiseLostFocus();
                    }
                    break;
                case "pick":
                    {
                        var picker = Find<ListPicker>(words[1]);
                        string value = rest.Substring(words[1].Length + 1);
                        object item = picker.Items.Cast<object>().FirstOrDefault(i => i.ToString() == value);
                        if (item == null)
                        {
                            Say(words[1] + " has no item " + value);
                            return;
                        }
                        picker.SelectedItem = item;
                        picker.RaiseLostFocus();
                    }
                    break;
                case "date":
                    {
                        var picker = Find<DatePicker>(words[1]);
                        picker.Value = DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        picker.RaiseLostFocus();
                    }
                    break;
                case "pan":
                    Page.FindNames().Values.OfType<Panorama>().First().Pan(int.Parse(words[1]));
                    break;
                case "bar":
                case "menu":
                    {
                        IList items = verb == "bar" ? Page.ApplicationBar.Buttons : Page.ApplicationBar.MenuItems;
                        var item = (ApplicationBarMenuItem)items[int.Parse(words[1])];
                        if (!item.IsEnabled)
                        {
                            Say(item.Text + " is off");
                            return;
                        }
                        item.RaiseClick();
                    }
                    break;
                case "back":
                    Frame.BackKey();
                    break;
                default:
                    Say("unknown command " + verb);
                    break;
            }
        }

        private T Find<T>(string name) where T : class
        {
            T found = Page.FindName(name) as T;
            if (found == null)
            {
                throw new ArgumentException("the page has no " + typeof(T).Name + " " + name);
            }
            return found;
        }

        private void Tap(UIElement element)
        {
            var control = element as Control;
            if (control != null && !control.IsEnabled)
            {
                Say(control.Name + " is off");
                return;
            }
            if (element is ToggleSwitch)
            {
                ((ToggleSwitch)element).Toggle();
            }
            else if (element is SignInButton)
            {
                ((SignInButton)element).Press();
            }
            else if (element is ButtonBase)
            {
                ((ButtonBase)element).RaiseClick();
            }
            else
            {
                element.RaiseMouseDownUp();
                element.RaiseTap();
            }
        }

        private void Hold(FrameworkElement row, string header)
        {
            ContextMenu menu = Tree(row).Select(e => ContextMenuService.GetContextMenu(e)).FirstOrDefault(m => m != null);
            if (menu == null)
            {
                Say("the row has no context menu");
                return;
            }
            menu.Open();
            MenuItem item = menu.Items.OfType<MenuItem>().FirstOrDefault(i => (i.Header ?? "").ToString() == header);
            if (item == null)
            {
                Say("the context menu has no item " + header);
                return;
            }
            item.RaiseClick();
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
