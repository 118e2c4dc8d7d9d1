/*
 * Shows one category's apps, with the category itself as the page title. Setting Items hands the
 * list to the page's CollectionViewSource, and setting Item puts the object into the title's
 * DataContext, so the title's bindings read from it. Picking an app or the home button leaves
 * navigation to App.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace NotWindowsStoreMetro
{
    /// <summary>
    /// A category's summary: its title and its apps.
    /// </summary>
    public sealed partial class CollectionSummaryPage : UserControl
    {
        private CollectionViewSource CollectionViewSource;
        private TextBlock PageTitle;
        private ListView ItemListView;
        IEnumerable<object> _items;

        public CollectionSummaryPage()
        {
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///CollectionSummaryPage.xaml"));
        }

        public IEnumerable<object> Items
        {
            get { return _items; }

            set
            {
                _items = value;
                CollectionViewSource.Source = value;
            }
        }

        public object Item
        {
            get { return PageTitle.DataContext; }

            set { PageTitle.DataContext = value; }
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            App.ShowGroupedCollection();
        }

        private void ItemListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The whole Items list is passed along with the chosen app, not just the app alone.
            App.ShowDetail(Items, ItemListView.SelectedItem);
        }
    }
}
