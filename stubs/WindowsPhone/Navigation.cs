// Plain stand-in of the phone's page navigation: the frame maps a URI, finds the page by its XAML
// path, creates it and calls its navigation overrides. Navigations are queued and carried out by
// the dispatcher after the current handler returns, as on the phone.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using WindowsPhone;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }

        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public abstract class UriMapperBase
    {
        public abstract Uri MapUri(Uri uri);
    }

    public class UriMapping
    {
        public Uri Uri { get; set; }
        public Uri MappedUri { get; set; }
    }

    // A mapping matches the path of the URI; the query string is kept.
    public class UriMapper : UriMapperBase
    {
        public Collection<UriMapping> UriMappings { get; } = new Collection<UriMapping>();

        /// <summary>
        /// The phone's UriMapper also matches templates with {name} parts and fills them into the
        /// mapped URI; here a mapping applies only when the path equals its Uri exactly, and the
        /// first such mapping in the list wins.
        /// </summary>
        public override Uri MapUri(Uri uri)
        {
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            string path = q < 0 ? text : text.Substring(0, q);
            string query = q < 0 ? "" : text.Substring(q);
            UriMapping mapping = UriMappings.FirstOrDefault(m => m.Uri.OriginalString == path);
            return mapping == null ? uri : new Uri(mapping.MappedUri.OriginalString + query, UriKind.Relative);
        }
    }

    public class NavigationService
    {
        private readonly Frame frame;

        internal NavigationService(Frame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }
}

namespace System.Windows.Controls
{
    public class Frame : ContentControl
    {
        private readonly Stack<KeyValuePair<PhoneApplicationPage, Uri>> backStack = new Stack<KeyValuePair<PhoneApplicationPage, Uri>>();

        public UriMapperBase UriMapper { get; set; }
        public Uri Source { get; private set; }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => NavigateNow(source));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("Cannot go back when CanGoBack is false.");
            }
            Dispatcher.BeginInvoke(GoBackNow);
        }

        internal void NavigateNow(Uri source)
        {
            Uri mapped = UriMapper == null ? source : UriMapper.MapUri(source);
            string text = mapped.OriginalString;
            int q = text.IndexOf('?');
            string path = q < 0 ? text : text.Substring(0, q);
            Type pageType = XamlLoader.FindPage(Application.Current.GetType().Assembly, path);
            if (pageType == null)
            {
                var failed = new NavigationFailedEventArgs(source, new ArgumentException("No XAML was found at the location '" + path + "'."));
                NavigationFailed?.Invoke(this, failed);
                // An unhandled failure closes the console phone through PhoneHost instead of being
                // raised as an exception, as it would be on the phone.
                if (!failed.Handled)
                {
                    PhoneHost.Close("navigation to " + source.OriginalString + " failed: " + failed.Exception.Message);
                }
                return;
            }

            var query = new Dictionary<string, string>();
            if (q >= 0)
            {
                foreach (string pair in text.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                    query[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }

            var page = (PhoneApplicationPage)Activator.CreateInstance(pageType);
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(query);
            var old = Content as PhoneApplicationPage;
            var args = new NavigationEventArgs(page, source, NavigationMode.New);
            if (old != null)
            {
                old.NavigatedFrom(args);
                backStack.Push(new KeyValuePair<PhoneApplicationPage, Uri>(old, Source));
            }
            Show(page, source, args);
        }

        private void GoBackNow()
        {
            var previous = backStack.Pop();
            var args = new NavigationEventArgs(previous.Key, previous.Value, NavigationMode.Back);
            (Content as PhoneApplicationPage)?.NavigatedFrom(args);
            Show(previous.Key, previous.Value, args);
        }

        private void Show(PhoneApplicationPage page, Uri source, NavigationEventArgs args)
        {
            Content = page;
            Source = source;
            PhoneHost.Report("→ " + source.OriginalString);
            Navigated?.Invoke(this, args);
            page.NavigatedTo(args);
            page.RaiseLoaded();
        }

        // A date picker opens a page of its own, as on the phone: the page is left, and shown again
        // with the picked value already set.
        internal void Pick(Action pick)
        {
            var page = (PhoneApplicationPage)Content;
            page.NavigatedFrom(new NavigationEventArgs(null, new Uri("/DatePickerPage.xaml", UriKind.Relative), NavigationMode.New));
            pick();
            Show(page, Source, new NavigationEventArgs(page, Source, NavigationMode.Back));
        }

        // The hardware back key: the page may cancel it; else the frame goes back, even when the
        // page already navigated, and with nothing to go back to the app closes.
        internal void BackKey()
        {
            var page = Content as PhoneApplicationPage;
            var args = new CancelEventArgs();
            page?.BackKeyPress(args);
            if (args.Cancel)
            {
                return;
            }
            if (CanGoBack)
            {
                GoBack();
            }
            else
            {
                PhoneHost.Close("back from the first page");
            }
        }
    }
}
