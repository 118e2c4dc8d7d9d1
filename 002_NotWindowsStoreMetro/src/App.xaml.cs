/*
 * Sets up the app's single window and swaps its whole content between three pages. Launch shows
 * the grouped overview, and the static Show methods replace Window.Current.Content with a freshly
 * built page, handing the collection and the selected item to the summary and detail pages. One
 * data source is kept in a static field, so every App reference reads the same instance. XAML type
 * lookups are answered through a provider that is created lazily.
 */
using NotWindowsStoreMetro.XamlTypeInfo;
using System.Collections.Generic;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace NotWindowsStoreMetro
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public class App : Application, IComponentConnector, IXamlMetadataProvider
    {
        /// <summary>
        /// Static and created once, so it outlives every page swap and is shared by all callers of
        /// DataSource.
        /// </summary>
        private static readonly NotWindowsStoreDataSource _dataSource = new NotWindowsStoreDataSource();
        private bool _contentLoaded;
        private XamlTypeInfoProvider _provider;

        // <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Casts the running Application, so it throws an InvalidCastException if the current
        /// application is not this App type.
        /// </summary>
        public static App CurrentApp
        {
            get
            {
                return (App)Application.Current;
            }
        }

        public NotWindowsStoreDataSource DataSource
        {
            get
            {
                return _dataSource;
            }
        }

        /// <summary>
        /// Invoked when the application is launched normally by the end user.  Other entry points
        /// will be used when the application is launched to open a specific file, to display
        /// search results, and so forth.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            // The page is placed before Activate so that the window first appears showing the
            // overview.
            ShowGroupedCollection();

            Window.Current.Activate();
        }

        public static void ShowGroupedCollection()
        {
            // Each call builds a new page rather than reusing the one on screen, so no page state
            // carries over between views.
            var page = new GroupedCollectionPage();

            // Place the page in the current Window
            Window.Current.Content = page;
        }

        public static void ShowCollectionSummary(IEnumerable<object> collection)
        {
            var page = new CollectionSummaryPage();

            page.Items = collection;
            // Both properties receive the same collection, so the summary page treats the whole
            // collection as its current item.
            page.Item = collection;

            // Place the page in the current Window
            Window.Current.Content = page;
        }

        public static void ShowDetail(IEnumerable<object> collection, object item)
        {
            var page = new DetailPage();

            page.Items = collection;
            // The item is passed as given; nothing here checks that it belongs to the collection.
            page.Item = item;

            // Place the page in the current Window
            Window.Current.Content = page;
        }

        /// <summary>
        /// The flag makes repeated calls do nothing, and Connect sets it as well.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
        }

        public void Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }

        public IXamlType GetXamlType(string typeName)
        {
            if (_provider == null)
            {
                // Created on the first lookup and reused for every later one.
                _provider = new XamlTypeInfoProvider();
            }
            return _provider.GetXamlTypeByName(typeName);
        }

        public XmlnsDefinition[] GetXmlnsDefinitions()
        {
            // No XML namespace definitions are declared, so an empty array is returned.
            return new XmlnsDefinition[] { };
        }
    }
}
