/*
 * Installs what the store app saves into the documents folder. The app writes <name>.nwsapp, then
 * <name>.ready.nwsapp once it is complete; for each such marker the file is renamed back to <name>,
 * the marker deleted, and a certificate trusted or a package added.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Windows.Management.Deployment;

namespace NotWindowsStoreClient.Lib
{
	public class WindowsStoreClientService
	{
		const string Marker = ".ready.nwsapp";
		readonly object _lock = new object();
		FileSystemWatcher _watcher;

		public void Start()
		{
			var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
			// Watching starts before the markers already there are read, so none falls between the two.
			_watcher = new FileSystemWatcher(documents, "*" + Marker);
			_watcher.Created += (sender, e) => Handle(e.FullPath);
			_watcher.EnableRaisingEvents = true;
			foreach (var marker in Directory.GetFiles(documents, "*" + Marker))
				Handle(marker);
		}

		public void Stop()
		{
			_watcher.Dispose();
		}

		void Handle(string marker)
		{
			lock (_lock)
			{
				if (!File.Exists(marker))
					return;
				var file = marker.Substring(0, marker.Length - Marker.Length);
				try
				{
					File.Move(file + ".nwsapp", file, true);
					File.Delete(marker);
					Install(file);
					Console.WriteLine("Installed " + Path.GetFileName(file));
				}
				catch (Exception ex)
				{
					Console.WriteLine("Failed to install " + Path.GetFileName(file) + ": " + ex.Message);
				}
			}
		}

		static void Install(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".cer":
					using (var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser))
					{
						store.Open(OpenFlags.ReadWrite);
						store.Add(X509CertificateLoader.LoadCertificateFromFile(file));
					}
					break;
				case ".appx":
					new PackageManager().AddPackageAsync(new Uri(file), null, DeploymentOptions.None).Wait();
					break;
			}
		}
	}
}
