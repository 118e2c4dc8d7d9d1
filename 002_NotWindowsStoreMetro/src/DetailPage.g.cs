// The part of DetailPage that the XAML compiler makes from DetailPage.xaml.
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace NotWindowsStoreMetro
{
    partial class DetailPage : UserControl
    {
        private CollectionViewSource CollectionViewSource;
        private FlipView FlipView;
        private ApplicationBar ApplicationBar;
        private TextBlock PageTitle;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("ms-appx:///DetailPage.xaml"));
        }
    }
}
