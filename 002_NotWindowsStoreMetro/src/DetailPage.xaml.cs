/*
 * Code-behind for a detail page that shows items in a flip view and lets the user download the
 * selected app's package and certificate. The `Items` collection feeds the view source and page
 * title, while `Item` mirrors the flip view's selection. `_flipState` holds the previous and next
 * flags that the app bar binds to. These flags are refreshed on every selection change. Loaded
 * controls are registered for view-state updates, and orientation and layout events re-apply a
 * visual state to each of them until the last one unloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Windows.Graphics.Display;
using Windows.Storage.Streams;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace NotWindowsStoreMetro
{
    public sealed partial class DetailPage
    {
        
        IEnumerable<object> _items;
        /// <summary>
        /// Handlers are stored so the exact delegate instances subscribed on load can be
        /// unsubscribed on unload.
        /// </summary>
        DisplayPropertiesEventHandler _displayHandler;
        Windows.Foundation.TypedEventHandler<ApplicationLayout, ApplicationLayoutChangedEventArgs> _layoutHandler;

        public DetailPage()
        {
            InitializeComponent();
            // The flags are seeded before any selection exists, so the app bar bindings have
            // values from the start.
            _flipState["CanFlipNext"] = false;
            _flipState["CanFlipPrevious"] = false;
            ApplicationBar.DataContext = _flipState;
        }

        /// <summary>
        /// Key/value bag used as the app bar's data context, holding the "CanFlipNext" and
        /// "CanFlipPrevious" flags.
        /// </summary>
        private Windows.Foundation.Collections.PropertySet _flipState = new Windows.Foundation.Collections.PropertySet();

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            App.ShowGroupedCollection();
        }
        
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Hands the current collection back so the summary view can show the same items.
            App.ShowCollectionSummary(Items);
        }


        private async void Download_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // The button is disabled and never re-enabled here, so one page instance allows a
            // single download attempt.
            button.IsEnabled = false;
            button.Content = "Downloading...";
            try
            {
                // Only works when the selected flip view item is a `StoreApp`; any other type
                // throws and lands in the catch below.
                var storeApp = (StoreApp)Item;

                using var httpClient = new HttpClient();
                // Caps the buffered response at 100,000,000 bytes; a larger body makes `GetAsync`
                // fail and ends up in the catch.
                httpClient.MaxResponseContentBufferSize = 100000000;
                using var responseMsg = await httpClient.GetAsync(new Uri(NotWindowsStoreDataSource.SourceUri, "App/Appx/" + storeApp.AppId));
                var fileName = GetFileName(responseMsg);
                await AppInstallerService.WriteFile(fileName, responseMsg.Content.ReadAsByteArray());
                // The ".ready" marker is written only after the content file, so its presence
                // signals that the matching file was written first.
                await AppInstallerService.WriteFile(fileName + ".ready", Encoding.UTF8.GetBytes("ready"));

                // The certificate is fetched only after the package and its marker are written; a
                // failure here leaves the package files in place.
                using var certificateMsg = await httpClient.GetAsync(new Uri(NotWindowsStoreDataSource.SourceUri, "App/Cer/" + storeApp.AppId));
                fileName = GetFileName(certificateMsg);
                await AppInstallerService.WriteFile(fileName, certificateMsg.Content.ReadAsByteArray());
                await AppInstallerService.WriteFile(fileName + ".ready", Encoding.UTF8.GetBytes("ready"));
                button.Content = "Download Complete";
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed file name from `GetFileName`, is shown on the
                // button rather than thrown.
                button.Content = "Error Downloading...\n" + ex.Message;
            }

        }

        /// <summary>
        /// Takes the file name from the second `;`-separated part of Content-Disposition. For
        /// example, `attachment; filename="App.appx"` gives `filename="App.appx"`, then
        /// `"App.appx"` after the `=`, then `App.appx` once spaces and quotes are trimmed. A
        /// missing header or a header without `;` or `=` throws before validation.
        /// </summary>
        private string GetFileName(HttpResponseMessage responseMsg)
        {
            var header = responseMsg.Content.Headers.GetValues("Content-Disposition").First();

            var data = header.Split(';')[1];
            string fileNamePart = data.Split('=')[1];
            var fileName = fileNamePart.Trim().Trim('"');
            // Rejects names that are blank, contain invalid characters or include a directory part
            // (`Path.GetFileName` would strip it, for example `..\x.appx`), as well as `.` and
            // `..`.
            if (string.IsNullOrWhiteSpace(fileName) ||
                fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                fileName != Path.GetFileName(fileName) ||
                fileName == "." || fileName == "..")
            {
                throw new FormatException("The response does not name a valid file.");
            }
            return fileName;
        }
             
        public IEnumerable<object> Items
        {
            get { return _items; }

            // Setting the collection rebinds both the item view source and the title in one step.
            set
            {
                _items = value;
                CollectionViewSource.Source = value;
                PageTitle.DataContext = value;
            }
        }

        public object Item
        {
            // Reads and writes the flip view's selection directly, so there is no separate stored
            // field to keep in sync.
            get { return FlipView.SelectedItem; }

            set { FlipView.SelectedItem = value; }
        }

        private void FlipView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Recomputed on every selection change so the bound app bar buttons enable and disable
            // with position.
            _flipState["CanFlipNext"] = CanFlipNext;
            _flipState["CanFlipPrevious"] = CanFlipPrevious;
        }

        #region Page navigation

        // Copy of navigation properties for explicit button controls

        private bool CanFlipPrevious
        {
            get { return FlipView.SelectedIndex > 0; }
        }

        private bool CanFlipNext
        {
            // With 3 items, index 2 gives 2 < 2, which is false. With no items, index -1 gives -1
            // < -1, which is also false, just as `CanFlipPrevious` is.
            get { return FlipView.SelectedIndex < FlipView.Items.Count - 1; }
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            if (CanFlipPrevious) FlipView.SelectedIndex--;
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (CanFlipNext) FlipView.SelectedIndex++;
        }

        #endregion

        #region Visual state management

        private List<Control> viewStateAwareControls = new List<Control>();

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            object selectedItem;
            // Only the page itself gets the selection reset, which forces a "no selection" state
            // and then restores the original item after layout.
            if (sender == this)
            {
                selectedItem = Item;
                // Force all elements to show their "no selected item" state
                Item = null;
                // Ensure states have been applied before setting the selected item
                UpdateLayout();
                // Restore the original selected item
                Item = selectedItem;
            }

            var control = sender as Control;
            // Events are subscribed only when the first control registers, so repeated loads don't
            // add duplicate handlers.
            if (viewStateAwareControls.Count == 0)
            {
                // Subscribe to orientation changes when the first control is registered
                if (_displayHandler == null)
                {
                    _displayHandler = this.Page_OrientationChanged;
                    _layoutHandler = this.Page_LayoutChanged;
                }
                DisplayProperties.OrientationChanged += _displayHandler;

                // Handle Snap/Unsnap and Fill/Unfill changes if the system reports them
                //     based on changing layout
                ApplicationLayout.GetForCurrentView().LayoutChanged += _layoutHandler;
            }
            // The sender is added even when it isn't a `Control`, in which case null is stored.
            viewStateAwareControls.Add(control);

            // Fetch information about orientation and layout and set
            // the initial view state using that information            
            SetCurrentViewState(control);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // When the list becomes empty, the handlers are detached with the same delegate
            // instances created on first load.
            viewStateAwareControls.Remove(sender as Control);

            if (viewStateAwareControls.Count == 0)
            {
                DisplayProperties.OrientationChanged -= _displayHandler;
                ApplicationLayout.GetForCurrentView().LayoutChanged -= _layoutHandler;
            }
        }

        private void Page_LayoutChanged(object sender, ApplicationLayoutChangedEventArgs e)
        {
            foreach (var control in viewStateAwareControls)
            {
                SetCurrentViewState(control);
            }
        }

        private void Page_OrientationChanged(object sender)
        {
            foreach (var control in viewStateAwareControls)
            {
                SetCurrentViewState(control);
            }
        }

        /// Sets the visual state for a control from the current orientation and layout.
        /// <param name="viewStateAwareControl">
        /// The root element control to apply visual state to.
        /// </param>
        void SetCurrentViewState(Control viewStateAwareControl)
        {
            VisualStateManager.GoToState(viewStateAwareControl, GetViewState(), false);
        }

        private string GetViewState()
        {
            // Determine view state to target
            Windows.Graphics.Display.DisplayOrientations orientation = DisplayProperties.CurrentOrientation;

            // Portrait takes priority over layout, so a snapped window in portrait orientation
            // still reports "Portrait".
            if (orientation == Windows.Graphics.Display.DisplayOrientations.Portrait ||
                orientation == Windows.Graphics.Display.DisplayOrientations.PortraitFlipped)
            {
                return "Portrait";
            }

            var viewState = ApplicationLayout.Value;
            switch (viewState)
            {
                case ApplicationLayoutState.Filled:
                    return "Fill";
                case ApplicationLayoutState.Snapped:
                    return "Snapped";
                default:
                    // Any layout state other than Filled or Snapped maps to "Full".
                    return "Full";
            }
        }

        #endregion
    }
}
