/*
 * Models a category that is itself a StoreApp and also a group of StoreApps, listing its items as
 * objects so it can serve as a group for grouped display.
 */
using System.Collections.Generic;
using Windows.Foundation;

namespace NotWindowsStoreMetro
{
    public class StoreCategory : StoreApp, System.Collections.Generic.IEnumerable<object>, Windows.UI.Xaml.Data.IGroupInfo
    {
        public object Key
        {
            get
            {
                // The category object acts as its own group key.
                return this;
            }
        }

        public void Add(StoreApp item)
        {
            _itemCollection.Add(item);
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _itemCollection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public StoreCategory()
        {
            _itemCollection = new List<StoreApp>();
        }
    }
}
