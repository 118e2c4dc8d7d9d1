/*
 * Runs the command-line client once against a documents folder already holding a certificate, a
 * valid package and a broken one, each with its ready marker. It then checks that the first two
 * were installed, the broken one was reported, and all markers were consumed.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace NotWindowsStore.Tests
{
    public class ClientServiceTests
    {
        [Fact]
        public void InstallsSavedCertificateAndPackageAndReportsBrokenPackage()
        {
            var home = Programs.NewHome();
            var documents = Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName;
            using var certificate = new CertificateRequest("CN=Test", RSA.Create(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
            File.WriteAllBytes(Path.Combine(documents, "Test.cer.nwsapp"), certificate.Export(X509ContentType.Cert));
            using (var package = ZipFile.Open(Path.Combine(documents, "Game.appx.nwsapp"), ZipArchiveMode.Create))
                package.CreateEntry("AppxManifest.xml");
            // This is not a zip, so unpacking it throws and the client prints its failure line.
            File.WriteAllText(Path.Combine(documents, "Broken.appx.nwsapp"), "not a zip");
            foreach (var name in new[] { "Test.cer", "Game.appx", "Broken.appx" })
                File.WriteAllText(Path.Combine(documents, name + ".ready.nwsapp"), "ready");

            // Empty input with standard input closed; Programs.Run fails the test if the client
            // has not exited within a minute.
            var output = Programs.Run("001_NotWindowsStoreClientCommandLine", home, "");

            Assert.Contains("Failed to install Broken.appx", output);
            Assert.True(File.Exists(Path.Combine(home, ".local/share/Packages/Game/AppxManifest.xml")), output);
            Assert.True(File.Exists(Path.Combine(home, ".dotnet/corefx/cryptography/x509stores/trustedpeople", certificate.Thumbprint + ".pfx")), output);
            Assert.Empty(Directory.GetFiles(documents, "*.ready.nwsapp"));
        }
    }
}
