// Stand-in for the Windows 8 Developer Preview application, window and XAML loader. The console is the
// screen: Run() prints the window's content, then after each line of standard input prints it again.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace Windows.UI.Xaml
{
    public class Application
    {
        public Application() => Current = this;
        public static Application Current { get; private set; }
        protected virtual void OnLaunched(LaunchActivatedEventArgs args) { }

        public void Run()
        {
            var dispatcher = new Dispatcher();
            SynchronizationContext.SetSynchronizationContext(dispatcher);
            OnLaunched(new LaunchActivatedEventArgs());
            for (var line = ""; line != null; line = Console.ReadLine()?.Trim())
            {
                if (line != "")
                    Input(line);
                dispatcher.RunPending();
                var content = Window.Current.Content;
                Console.WriteLine(string.Join("\n", content.Lines.Prepend(content.GetType().Name)) + "\n");
            }
        }

        // NAME taps the button of that x:Name or Content; NAME N selects item N of the list or flip view NAME.
        private static void Input(string line)
        {
            var elements = Window.Current.Content.Visible().ToList();
            var words = line.Split(' ');
            if (words.Length == 2 && int.TryParse(words[1], out var index)
                && elements.OfType<Selector>().FirstOrDefault(s => s.Name == words[0]) is { } selector
                && index >= 0 && index < selector.Items.Count)
                selector.SelectedIndex = index;
            else if (elements.OfType<Button>().FirstOrDefault(b => b.Name == line || Equals(b.Content, line)) is { } button)
                button.Tap();
            else
                Console.WriteLine("The page has no element " + line + ".");
        }

        /// <summary>
        /// Reads the .xaml file from the program's output folder, on the path of the URI, instead
        /// of loading it from the app package as Windows does for ms-appx.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator) => new XamlReader(component)
            .Fill(component, XElement.Load(Path.Combine(AppContext.BaseDirectory, resourceLocator.AbsolutePath.TrimStart('/'))));
    }

    public sealed class Window
    {
        private FrameworkElement _content;
        public static Window Current { get; } = new Window();
        /// <summary>
        /// Does nothing here; in Windows, Activate shows the window and brings it to the
        /// foreground.
        /// </summary>
        public void Activate() { }

        public FrameworkElement Content
        {
            get => _content;
            // Unloaded and Loaded are raised right away inside this setter, and a null value
            // throws. In XAML, Loaded comes later, once the content is in the visual tree, and
            // null just clears the window.
            set
            {
                _content?.Raise(false);
                _content = value;
                value.Raise(true);
            }
        }
    }

    // Runs posted work in order on the application's thread, and counts async void operations.
    internal sealed class Dispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _work = [];
        private int _pending;
        public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref _pending);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _pending);
            Post(_ => { }, null);
        }

        public void RunPending()
        {
            while (Volatile.Read(ref _pending) > 0 || _work.Count > 0) _work.Take()();
        }
    }

    // Builds a .xaml document onto its component; what the stand-in's types lack is skipped.
    internal sealed class XamlReader(object component)
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private readonly Dictionary<string, object> _resources = [];

        public void Fill(object target, XElement xml)
        {
            foreach (var attribute in xml.Attributes())
            {
                if (attribute.Name == X + "Name")
                    component.GetType().GetField(attribute.Value, BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(component, target);
                if (attribute.Name == X + "Name" || attribute.Name.Namespace == XNamespace.None)
                    Set(target, attribute.Name.LocalName, attribute.Value);
            }
            foreach (var child in xml.Elements())
            {
                var property = child.Name.LocalName.Split('.').ElementAtOrDefault(1);
                if (property == null && Build(child) is { } element)
                    (target as FrameworkElement)?.AddChild(element);
                else if (property == "Resources")
                    foreach (var resource in child.Elements())
                        _resources[(string)resource.Attribute(X + "Key") ?? (string)resource.Attribute(X + "Name")] = Build(resource);
                else if (property != null && target.GetType().GetProperty(property) is { } setter && child.HasElements)
                    setter.SetValue(target, Build(child.Elements().First()));
            }
        }

        private object Build(XElement xml)
        {
            var provider = (IXamlMetadataProvider)Application.Current;
            var element = new[] { "Controls.", "Data.", "" }
                .Select(n => provider.GetXamlType("Windows.UI.Xaml." + n + xml.Name.LocalName)).FirstOrDefault(t => t != null)?.ActivateInstance();
            if (element is DataTemplate template)
                template.Build = () => (FrameworkElement)Build(xml.Elements().First());
            else if (element != null)
                Fill(element, xml);
            return element;
        }

        // An event takes the component's method of that name; a property a string, bool, enum or markup.
        private void Set(object target, string name, string value)
        {
            if (target.GetType().GetEvent(name) is { } handled)
            {
                handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, component, value));
                return;
            }
            var property = target.GetType().GetProperty(name);
            var markup = Regex.Match(value, @"^\{(Binding )?(Source=\{)?(StaticResource )?(\w+)\}+$");
            var type = property?.PropertyType;
            if (property == null || value.StartsWith('{') && !markup.Success)
                return;
            if (!markup.Success)
                property.SetValue(target, type == typeof(bool) ? bool.Parse(value) : type.IsEnum ? Enum.Parse(type, value) : value);
            else if (markup.Groups[3].Success)
                property.SetValue(target, markup.Groups[2].Success
                    ? ((CollectionViewSource)_resources[markup.Groups[4].Value]).View : _resources[markup.Groups[4].Value]);
            else
                ((FrameworkElement)target).Bindings.Add((property, markup.Groups[4].Value));
        }
    }
}
