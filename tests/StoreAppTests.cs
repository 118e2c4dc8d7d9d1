/*
 * Tests the store app end to end: most tests run it as a separate program with scripted commands
 * and compare the screens it prints, and one test calls its data source in the same process. A
 * shared Catalog fixture supplies the proxy address given to both paths. Each run gets a new home
 * directory unless a test passes its own in order to inspect the downloaded files afterwards.
 */
using System.Net;
using NotWindowsStoreMetro;
using Xunit;

namespace NotWindowsStore.Tests
{
    /// <summary>
    /// xUnit creates one Catalog for the whole class and injects it into every test instance.
    /// </summary>
    public class StoreAppTests(Catalog catalog) : IClassFixture<Catalog>
    {
        // Each screen that the app printed, the first one at launch.
        private string[] Screens(string input, string home = null) =>
            Programs.Run("002_NotWindowsStoreMetro", home ?? Programs.NewHome(), input, catalog.Proxy).Split("\n\n");

        [Fact]
        public void OverviewListsCategoriesAndTheirAppsGrouped()
        {
            Assert.Equal("GroupedCollectionPage\nGroupListView:\n  Tools\n  Games\nItemListView:\n  Calculator\n  Notes\n  Tiles", Screens("")[0]);
        }

        [Fact]
        public void SummaryListsCategoryAppsAndHomeGoesBack()
        {
            var screens = Screens("GroupListView 1\nHome\n");

            Assert.Equal("CollectionSummaryPage\n[Home]\nGames\nItemListView:\n  Tiles", screens[1]);
            Assert.StartsWith("GroupedCollectionPage", screens[2]);
        }

        [Fact]
        public void DetailOpensOnChosenAppFlipsWithinItsCategoryAndGoesBack()
        {
            // ItemListView 1 is Notes, the second of the two Tools apps, so it opens at 2 of 2.
            // Next at the end stays at 2, Previous moves to 1, a second Previous stays at 1, and
            // Back returns to the Tools summary.
            var screens = Screens("ItemListView 1\nNext\nPrevious\nPrevious\nBack\n");

            Assert.StartsWith("DetailPage\nFlipView: 2 of 2\n[Download]", screens[1]);
            Assert.Contains("FlipView: 2 of 2", screens[2]);
            Assert.Contains("FlipView: 1 of 2", screens[3]);
            Assert.Contains("FlipView: 1 of 2", screens[4]);
            Assert.StartsWith("CollectionSummaryPage\n[Home]\nTools", screens[5]);
        }

        [Fact]
        public void DownloadSavesFilesWithMarkersOrShowsError()
        {
            var home = Programs.NewHome();
            // Screens are 0 overview, 1 Calculator detail, 2 after its download, 3 overview, 4
            // Tiles detail and 5 after its failed download.
            var screens = Screens("ItemListView 0\nDownload\nHome\nItemListView 2\nDownload\n", home);

            Assert.Contains("[Download Complete]", screens[2]);
            Assert.Contains("[Error Downloading...", screens[5]);
            var documents = Path.Combine(home, "Documents");
            Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(documents, "Calculator.appx.nwsapp")));
            Assert.Equal([4, 5], File.ReadAllBytes(Path.Combine(documents, "Calculator.cer.nwsapp")));
            // Order sorts the names so the check does not depend on the order the directory lists
            // them.
            Assert.Equal(["Calculator.appx.ready.nwsapp", "Calculator.cer.ready.nwsapp"],
                Directory.GetFiles(documents, "*.ready.nwsapp").Select(Path.GetFileName).Order());
        }

        [Fact]
        public async Task DataSourceGroupsAppsUnderTheirCategoryAndCutsDescription()
        {
            // DefaultProxy is process-wide, so the data source's requests go through the catalog
            // proxy without being given it.
            HttpClient.DefaultProxy = new WebProxy(catalog.Proxy);

            var categories = await new NotWindowsStoreDataSource().GetStoreAppsGroupedByStoreCategories(null);

            Assert.Equal(["Tools", "Games"], categories.Select(c => c.Title));
            var tools = categories[0].Cast<StoreApp>().ToList();
            Assert.Equal(["Calculator", "Notes"], tools.Select(a => a.Title));
            Assert.Same(categories[0], tools[1].Collection);
            Assert.Equal(500, tools[1].Description.Length);
            Assert.Equal(600, tools[1].Content.Length);
        }
    }
}
