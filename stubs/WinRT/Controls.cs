// Stand-in for the Windows 8 Developer Preview XAML elements and controls that the store app uses. Each
// element prints what it shows as lines of the console screen.
using System.Collections;
using System.Reflection;
using Windows.UI.Xaml.Controls;

namespace Windows.UI.Xaml
{
    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class FrameworkElement
    {
        private object _dataContext;
        internal readonly List<(PropertyInfo Property, string Path)> Bindings = [];
        public string Name { get; set; }
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        // Sets each {Binding Path} from the new value, and hands the value on to the children.
        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var (property, path) in Bindings)
                    property.SetValue(this, value?.GetType().GetProperty(path)?.GetValue(value)?.ToString());
                foreach (var child in Children) child.DataContext = value;
            }
        }

        /// <summary>
        /// Empty here. In XAML, UpdateLayout forces a measure and arrange pass.
        /// </summary>
        public void UpdateLayout() { }
        internal virtual IEnumerable<FrameworkElement> Children => [];
        internal virtual IEnumerable<FrameworkElement> Shown => Children;
        internal virtual void AddChild(object child) { }
        internal IEnumerable<FrameworkElement> Visible() => Shown.SelectMany(e => e.Visible()).Prepend(this);
        internal virtual IEnumerable<string> Lines => Shown.SelectMany(e => e.Lines);

        internal void Raise(bool loaded)
        {
            (loaded ? Loaded : Unloaded)?.Invoke(this, new RoutedEventArgs());
            foreach (var child in Children) child.Raise(loaded);
        }
    }

    public class DataTemplate
    {
        internal Func<FrameworkElement> Build;
        public FrameworkElement LoadContent() => Build();
    }

    public static class VisualStateManager
    {
        /// <summary>
        /// Returns true for any non-null control and never changes its state. The XAML
        /// VisualStateManager applies the named state and returns false when the control has no
        /// such state.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions) => control != null;
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IGroupInfo : IEnumerable
    {
        object Key { get; }
    }

    public class CollectionViewSource
    {
        public object Source { get; set; }
        public bool IsSourceGrouped { get; set; }

        // A live view of Source; grouped, it lists the items of each group in turn.
        public IEnumerable<object> View => Read();

        private IEnumerable<object> Read()
        {
            foreach (var item in Source as IEnumerable ?? Array.Empty<object>())
            {
                if (!IsSourceGrouped) yield return item;
                else foreach (var member in (IGroupInfo)item) yield return member;
            }
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        internal override IEnumerable<string> Lines => string.IsNullOrEmpty(Text) ? [] : [Text];
    }

    public class Panel : FrameworkElement
    {
        private readonly List<FrameworkElement> _children = [];
        internal override IEnumerable<FrameworkElement> Children => _children;
        internal override void AddChild(object child) => _children.Add((FrameworkElement)child);
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
        internal override IEnumerable<FrameworkElement> Children => Content is FrameworkElement element ? [element] : [];
        internal override void AddChild(object child) => Content = child;
    }

    public class UserControl : ContentControl { }
    public class ApplicationBar : ContentControl { }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        /// <summary>
        /// Click is raised even when IsEnabled is false. In XAML, a disabled button cannot be
        /// clicked.
        /// </summary>
        internal void Tap() => Click?.Invoke(this, new RoutedEventArgs());
        internal override IEnumerable<string> Lines => ["[" + Content + "]"];
    }

    public class ItemsControl : Control
    {
        private readonly Dictionary<object, FrameworkElement> _built = [];
        public IEnumerable ItemsSource { get; set; }
        public List<object> Items => ItemsSource?.Cast<object>().ToList() ?? [];
        public DataTemplate ItemTemplate { get; set; }
        internal override IEnumerable<FrameworkElement> Shown => Items.Select(Build);

        // Each item is built once from ItemTemplate, with the item as its DataContext.
        internal FrameworkElement Build(object item)
        {
            if (!_built.TryGetValue(item, out var element))
            {
                _built[item] = element = ItemTemplate.LoadContent();
                element.DataContext = item;
            }
            return element;
        }
    }

    /// <summary>
    /// Carries no AddedItems or RemovedItems, unlike the XAML SelectionChangedEventArgs, so
    /// handlers have to read the selector itself.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs { }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : ItemsControl
    {
        private int _selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value == _selectedIndex) return;
                _selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedItem
        {
            get => Items.ElementAtOrDefault(SelectedIndex);
            set => SelectedIndex = Items.IndexOf(value);
        }
    }

    public class ListView : Selector
    {
        internal override IEnumerable<string> Lines => Items.Select((item, index) =>
            (index == SelectedIndex ? "* " : "  ") + string.Join(" ", Build(item).Lines)).Prepend(Name + ":");
    }

    public class FlipView : Selector
    {
        internal override IEnumerable<FrameworkElement> Shown => SelectedItem is { } item ? [Build(item)] : [];
        internal override IEnumerable<string> Lines => base.Lines.Prepend($"{Name}: {SelectedIndex + 1} of {Items.Count}");
    }
}
