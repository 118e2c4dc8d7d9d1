using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NotWindowsStoreMetro
{
    /// <summary>
    /// Performs basic operations to deserialize the app data from the web service into usable C# data types using Windows.Data.Json.
    /// </summary>
    public class NotWindowsStoreDataSource
    {
        /// <summary>
        /// The base URI from which the app data is obtained.
        /// </summary>
        public static readonly Uri SourceUri = new Uri("http://appcatalog.example/");

        /// <summary>
        /// Downloads and parses the app data.
        /// </summary>
        /// <param name="baseUri">Not used; the data is always obtained from <see cref="SourceUri"/>.</param>
        /// <returns>An initialized List instance that represents the top-level groups that are parsed from the data.</returns>
        public async Task<List<StoreCategory>> GetStoreAppsGroupedByStoreCategories(Uri baseUri)
        {
            var result = new List<StoreCategory>();

            using var httpClient = new HttpClient();
            using var getResult = await httpClient.GetAsync(new Uri(SourceUri, "App"));
            var text = getResult.Content.ReadAsString();

            var jsonData = new JsonArray(text).ToArray();
            var apps = jsonData.Select(v => v.GetObject()).ToArray();

            var catgroup = apps.GroupBy(a => a.GetNamedString("Category"));
            foreach (var cat in catgroup)
            {
                var catId = (int)cat.First().GetNamedNumber("CategoryId");

                var toAdd = new StoreCategory 
                { 
                    Title = cat.Key, 
                    Subtitle ="DONT SHOW ME - catsubtitle",
                    Link = "http://zzz",
                    Category = "DONT SHOW ME - cat cat",
                    Description = "DONT SHOW ME - cat desc",
                    Content = "DONT SHOW ME - cat content"
                };
                toAdd.SetImage(new Uri(SourceUri, "Category/Image/" + catId));
                result.Add(toAdd);

                foreach (var app in cat)
                {
                    var appid = (int)app.GetNamedNumber("AppId");
                    var description = app.GetNamedString("Description");
                    var downloadCount = (int)app.GetNamedNumber("DownloadCount");
                    var username = app.GetNamedString("UserName");
                    var uploaddate = app.GetNamedString("UploadDate");

                    var appToAdd = new StoreApp
                    {
                        AppId = appid,
                        Title = app.GetNamedString("AppName"),
                        Subtitle = "DONT SHOW ME - subtitle",
                        Link = "http://aaa",
                        Category = cat.Key,
                        Description = description.Length > 500 ? description.Substring(0, 500) : description,
                        Content = description,
                        DownloadCount = downloadCount,
                        Collection = toAdd,
                        Author = username,
                        Uploaded = uploaddate
                    };
                    appToAdd.SetImage(new Uri(SourceUri, "App/Image/" + appid));
                    toAdd.Add(appToAdd);
                }
            }

            return result;
        }    
    }
}
