// Plain stand-in of System.Windows.Controls: controls are plain objects with properties and events,
// and items controls build one row per item from their DataTemplate.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WindowsPhone;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        private bool isEnabled = true;

        /// <summary>
        /// Only this control's own flag is kept. In Silverlight a control is also disabled while a
        /// parent is disabled, and this stub takes no account of parents.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                IsEnabledChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(!value, value));
            }
        }

        public Brush Foreground { get; set; }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
    }

    public class Panel : FrameworkElement
    {
        public Collection<UIElement> Children { get; } = new Collection<UIElement>();
        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Border : FrameworkElement
    {
        public UIElement Child { get; set; }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        private string text = "";

        public string Text
        {
            get { return text; }
            set { text = value ?? ""; }
        }

        public Brush Foreground { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        private string text = "";
        private int selectionStart;

        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (text == value)
                {
                    return;
                }
                text = value;
                if (selectionStart > text.Length)
                {
                    selectionStart = text.Length;
                }
                TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
            }
        }

        public int SelectionStart
        {
            get { return selectionStart; }
            set { selectionStart = Math.Max(0, Math.Min(value, text.Length)); }
        }

        public event TextChangedEventHandler TextChanged;
    }

    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }

    // Keeps its XAML; items controls build one row per item from it.
    public class DataTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Xaml;
        internal object Component;
    }

    public class ItemCollection : Collection<object>
    {
        internal Action Changed;

        protected override void InsertItem(int index, object item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed?.Invoke();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Changed?.Invoke();
        }

        protected override void SetItem(int index, object item)
        {
            base.SetItem(index, item);
            Changed?.Invoke();
        }
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        private List<FrameworkElement> rows;

        public ItemsControl()
        {
            Items.Changed = () => { rows = null; OnItemsChanged(); };
        }

        public ItemCollection Items { get; } = new ItemCollection();
        public DataTemplate ItemTemplate { get; set; }

        // The source is enumerated at once: a query that throws, throws here.
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            // Unlike Silverlight, the source is copied into Items once. Later changes to an
            // ObservableCollection source are not shown, and Items still takes Add and Remove,
            // where Silverlight throws while ItemsSource is set.
            set
            {
                List<object> items = value == null ? new List<object>() : value.Cast<object>().ToList();
                itemsSource = value;
                Items.Changed = null;
                Items.Clear();
                foreach (object item in items)
                {
                    Items.Add(item);
                }
                Items.Changed = () => { rows = null; OnItemsChanged(); };
                rows = null;
                OnItemsSourceChanged();
            }
        }

        // One element a row, built from the item template (or a text block for templateless items).
        internal List<FrameworkElement> Rows
        {
            get
            {
                if (rows == null)
                {
                    rows = new List<FrameworkElement>();
                    foreach (object item in Items)
                    {
                        if (item is FrameworkElement)
                        {
                            rows.Add((FrameworkElement)item);
                        }
                        else if (ItemTemplate != null)
                        {
                            rows.Add(XamlLoader.LoadTemplate(ItemTemplate, item));
                        }
                        else
                        {
                            rows.Add(new TextBlock { Text = item == null ? "" : item.ToString() });
                        }
                    }
                }
                return rows;
            }
        }

        protected virtual void OnItemsChanged()
        {
        }

        protected virtual void OnItemsSourceChanged()
        {
        }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ListBox : Selector
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class Selector : ItemsControl
    {
        private int selectedIndex = -1;
        private object selected;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= Items.Count)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                Select(value);
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex < 0 ? null : Items[selectedIndex]; }
            set
            {
                int index = value == null ? -1 : Items.IndexOf(value);
                if (index < 0 && value != null)
                {
                    OnMissingItem(value);
                }
                Select(index);
            }
        }

        protected virtual void OnMissingItem(object value)
        {
        }

        protected override void OnItemsSourceChanged()
        {
            if (selectedIndex < 0)
            {
                return;
            }
            object old = selected;
            selectedIndex = -1;
            selected = null;
            RaiseSelectionChanged(old == null ? new List<object>() : new List<object> { old }, new List<object>());
        }

        protected override void OnItemsChanged()
        {
            if (selectedIndex >= Items.Count)
            {
                selectedIndex = -1;
                selected = null;
            }
        }

        internal void Select(int index)
        {
            if (index == selectedIndex)
            {
                return;
            }
            object old = selected;
            selectedIndex = index;
            object now = SelectedItem;
            selected = now;
            RaiseSelectionChanged(old == null ? new List<object>() : new List<object> { old },
                                  now == null ? new List<object>() : new List<object> { now });
        }

        private void RaiseSelectionChanged(IList removed, IList added)
        {
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }
    }
}
