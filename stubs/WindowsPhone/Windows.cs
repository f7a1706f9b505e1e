// Plain stand-in of the Silverlight for Windows Phone core types (System.Windows): application,
// elements, events and the message box. Not a renderer: elements are plain objects.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using WindowsPhone;

[assembly: InternalsVisibleTo("Phone")]

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Shows nothing: the answer comes from PhoneHost, or is OK when no handler is set,
            // where the phone shows a modal box.
            return PhoneHost.ShowMessage(messageBoxText, caption, button);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public class DependencyObject
    {
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.Current; }
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;

        public event EventHandler<GestureEventArgs> Tap;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event KeyEventHandler KeyDown;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        internal void RaiseTap()
        {
            Tap?.Invoke(this, new GestureEventArgs { OriginalSource = this });
        }

        internal void RaiseMouseDownUp()
        {
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs { OriginalSource = this });
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs { OriginalSource = this });
        }

        internal void RaiseGotFocus()
        {
            GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal void RaiseLostFocus()
        {
            LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public object Tag { get; set; }
        public DependencyObject Parent { get; internal set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Searches only this element's own NameScope, which LoadComponent sets on the root alone,
        /// so a child element gives null, unlike Silverlight's namescope lookup.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            if (NameScope != null)
            {
                NameScope.TryGetValue(name, out found);
            }
            return found;
        }

        internal Dictionary<string, object> FindNames()
        {
            return NameScope ?? new Dictionary<string, object>();
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> values = new Dictionary<object, object>();

        public object this[object key]
        {
            get
            {
                object value;
                values.TryGetValue(key, out value);
                return value;
            }
            set { values[key] = value; }
        }

        public void Add(object key, object value)
        {
            values.Add(key, value);
        }

        public bool Contains(object key)
        {
            return values.ContainsKey(key);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            // The phone's theme resources: the dark theme.
            Resources.Add("PhoneLightThemeVisibility", Visibility.Collapsed);
            // Only these two theme keys exist here, and the phone's other Phone* theme resources
            // are absent.
            Resources.Add("PhoneBackgroundColor", Color.FromArgb(0xFF, 0x00, 0x00, 0x00));
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }
        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        // Content files resolve in the app's install folder (the current directory).
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // Only files under the current directory are found, so a ";component/" URI to an
            // embedded resource is taken as a file path and gives null.
            string path = uriResource.OriginalString.TrimStart('/');
            if (!File.Exists(path))
            {
                return null;
            }
            return new StreamResourceInfo(File.OpenRead(path), null);
        }

        internal bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            // The content type is dropped, and there is no ContentType property as in Silverlight.
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static Dispatcher Current = new Dispatcher();
        internal readonly Queue<Action> Queue = new Queue<Action>();

        /// <summary>
        /// Returns nothing, unlike Silverlight's DispatcherOperation, and the action waits for
        /// PhoneHost.Pump.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            Queue.Enqueue(a);
        }
    }

    // Keeps its settings only: it never ticks.
    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
        }

        public void Stop()
        {
            IsEnabled = false;
        }
    }
}

namespace System.Windows.Input
{
    public enum Key { None = 0, Enter = 3, Unknown = 255 }

    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
    }
}
