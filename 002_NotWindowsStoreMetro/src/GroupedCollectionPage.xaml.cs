/*
 * The top page fetches the apps, grouped by category, from NotWindowsStoreDataSource.SourceUri
 * once it has loaded. The same grouped list feeds the category list directly and the app list
 * through the CollectionViewSource. Choosing a category opens that category's summary, and
 * choosing an app opens its detail.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace NotWindowsStoreMetro
{
    /// <summary>
    /// The overview: the categories, and their apps grouped by category.
    /// </summary>
    public sealed partial class GroupedCollectionPage : UserControl
    {
        private CollectionViewSource CollectionViewSource;
        private ListView GroupListView;
        private ListView ItemListView;
        IEnumerable<object> _items;

        public GroupedCollectionPage()
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///GroupedCollectionPage.xaml"));
        }

        public IEnumerable<object> Items
        {
            get { return _items; }

            set
            {
                _items = value;
                CollectionViewSource.Source = value;
                GroupListView.ItemsSource = value;
            }
        }

        /// <summary>
        /// This is async void, so Items stays null and both lists stay empty until the fetch
        /// completes on a later turn; an exception from the fetch leaves this handler uncaught.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Items = await App.CurrentApp.DataSource.GetStoreAppsGroupedByStoreCategories(NotWindowsStoreDataSource.SourceUri);
        }

        private void GroupListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every group in Items must be a StoreCategory, or this cast throws.
            App.ShowCollectionSummary((StoreCategory)GroupListView.SelectedItem);
        }

        private void ItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var storeApp = (StoreApp)ItemListView.SelectedItem;
            // The app's own Collection is passed as the list to show it in, not this page's
            // grouped Items.
            App.ShowDetail(storeApp.Collection, storeApp);
        }
    }
}
