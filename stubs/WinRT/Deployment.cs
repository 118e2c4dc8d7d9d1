// Stand-in for the Windows deployment service: adding a package unpacks it (an .appx is a zip) into
// Packages/<name without .appx> under the user's local application data folder.
using System.IO.Compression;

namespace Windows.Management.Deployment
{
    public enum DeploymentOptions { None }

    public class PackageManager
    {
        public Task AddPackageAsync(Uri packageUri, IEnumerable<Uri> dependencyPackageUris, DeploymentOptions options)
        {
            var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            ZipFile.ExtractToDirectory(packageUri.LocalPath, Path.Combine(data, "Packages", Path.GetFileNameWithoutExtension(packageUri.LocalPath)), true);
            return Task.CompletedTask;
        }
    }
}
