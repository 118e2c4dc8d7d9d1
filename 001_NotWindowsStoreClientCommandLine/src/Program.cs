/*
 * Starts the client service, blocks on console input, then stops it.
 */
using NotWindowsStoreClient.Lib;
using System;

namespace NotWindowsStoreClient.CommandLine
{
	public class Program
	{
		public static void Main(string[] args)
		{
			var serv = new WindowsStoreClientService();
			serv.Start();
			Console.WriteLine("Done. Press any key or close.");
			// Returns on Enter or end of input, not any single key.
			Console.ReadLine();
			serv.Stop();
		}
	}
}
