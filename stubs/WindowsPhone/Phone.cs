// Plain stand-in of the Windows Phone SDK and phone toolkit (Microsoft.Phone.*): pages, the frame,
// phone controls, the application bar, Start tiles and the tasks that hand over to other phone apps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using WindowsPhone;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; set; }
    }

    public class PhoneApplicationPage : Page
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Nothing here ever calls OnOrientationChanged, so a page is never told of a turn, while
        /// the phone calls it when the device rotates.
        /// </summary>
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }

        internal void BackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : Frame
    {
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }

    // SelectedIndex counts every item, collapsed ones too.
    public class Panorama : ItemsControl
    {
        private int selectedIndex;

        public object Title { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public object SelectedItem
        {
            get { return selectedIndex < Items.Count ? Items[selectedIndex] : null; }
        }

        internal void Pan(int index)
        {
            object old = SelectedItem;
            selectedIndex = index;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new List<object> { old }, new List<object> { SelectedItem }));
        }
    }

    // Selects its first item when it gets items; refuses an item it does not hold.
    public class ListPicker : Selector
    {
        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            if (SelectedIndex < 0 && Items.Count > 0)
            {
                Select(0);
            }
        }

        protected override void OnItemsSourceChanged()
        {
            base.OnItemsSourceChanged();
            if (Items.Count > 0)
            {
                Select(0);
            }
        }

        protected override void OnMissingItem(object value)
        {
            throw new InvalidOperationException("SelectedItem must always be set to a valid value.");
        }
    }

    public class DateTimeValueChangedEventArgs : EventArgs
    {
        public DateTimeValueChangedEventArgs(DateTime? oldDateTime, DateTime? newDateTime)
        {
            OldDateTime = oldDateTime;
            NewDateTime = newDateTime;
        }

        public DateTime? OldDateTime { get; private set; }
        public DateTime? NewDateTime { get; private set; }
    }

    public class DatePicker : Control
    {
        private DateTime? value = DateTime.Today;

        public DateTime? Value
        {
            get { return value; }
            set
            {
                if (this.value == value)
                {
                    return;
                }
                DateTime? old = this.value;
                this.value = value;
                ValueChanged?.Invoke(this, new DateTimeValueChangedEventArgs(old, value));
            }
        }

        public event EventHandler<DateTimeValueChangedEventArgs> ValueChanged;
    }

    public class ToggleSwitch : ContentControl
    {
        public bool? IsChecked { get; set; }

        public event EventHandler<RoutedEventArgs> Click;

        internal void Toggle()
        {
            IsChecked = IsChecked != true;
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class MenuItem : ButtonBase
    {
        public object Header { get; set; }
    }

    public class ContextMenu : ItemsControl
    {
        public event RoutedEventHandler Opened;

        internal void Open()
        {
            Opened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public static class ContextMenuService
    {
        private static readonly ConditionalWeakTable<DependencyObject, ContextMenu> menus = new ConditionalWeakTable<DependencyObject, ContextMenu>();

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            ContextMenu menu;
            menus.TryGetValue(element, out menu);
            return menu;
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            menus.AddOrUpdate(element, value);
        }
    }
}

namespace Microsoft.Phone.Controls.Primitives
{
    public class PickerBox : System.Windows.Controls.Control
    {
    }
}

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        /// <summary>
        /// Takes any number of entries; the phone's application bar throws when more than four
        /// buttons are added.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static bool IsVisible { get; set; }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    // The Start screen of this phone: the tiles pinned since the console phone started.
    public class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile>();

        private ShellTile(Uri navigationUri, ShellTileData data)
        {
            NavigationUri = navigationUri;
            Data = data;
        }

        /// <summary>
        /// Starts empty and lists only tiles made by Create; the phone's list always begins with
        /// the app's own tile, even when that tile is not pinned.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return tiles.ToList(); }
        }

        public Uri NavigationUri { get; private set; }

        internal ShellTileData Data { get; private set; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
            {
                throw new InvalidOperationException("Tiles can only be created once for each URI.");
            }
            tiles.Add(new ShellTile(navigationUri, initialData));
        }

        public void Delete()
        {
            tiles.Remove(this);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }

        public void Show()
        {
            PhoneHost.Launch("email to " + To + " subject " + Subject);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            PhoneHost.Launch("store review of this app");
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        public string URL { get; set; }

        public void Show()
        {
            PhoneHost.Launch("browser " + (Uri != null ? Uri.ToString() : URL));
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    /// <summary>
    /// Empty in this stub, while the phone's class offers members such as IsNetworkAvailable.
    /// </summary>
    public static class DeviceNetworkInformation
    {
    }
}

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// Empty in this stub, while the phone's class offers GetValue and TryGetValue.
    /// </summary>
    public static class DeviceExtendedProperties
    {
    }
}
