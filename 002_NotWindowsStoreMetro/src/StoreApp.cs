/*
 * Plain settable data for one catalog entry. Only Image is read-only from outside, and SetImage
 * replaces it with a new BitmapImage built from the given URI on each call.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Media.Imaging;

namespace NotWindowsStoreMetro
{
    /// <summary>
    /// An app of the catalog; StoreCategory derives from it and fills _itemCollection with its apps.
    /// </summary>
    public class StoreApp
    {
        protected List<StoreApp> _itemCollection;

        public int AppId { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }

        public string Link { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }

        public string Content { get; set; }

        public int DownloadCount { get; set; }

        public StoreCategory Collection { get; set; }

        public string Author { get; set; }

        public string Uploaded { get; set; }

        public BitmapImage Image { get; private set; }

        public void SetImage(Uri uri)
        {
            Image = new BitmapImage(uri);
        }
    }
}
