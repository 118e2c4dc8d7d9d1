/*
 * Saves a byte array to the user's documents library under the given name plus ".nwsapp". It
 * copies the bytes through a DataWriter in 1 KB pieces, then commits and flushes them.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace NotWindowsStoreMetro
{
    public class AppInstallerService
    {
        public static async Task WriteFile(string fileName, byte[] data)
        {

            var documents = KnownFolders.DocumentsLibrary;

            // A later save under the same name overwrites the earlier file.
            var file = await documents.CreateFileAsync(fileName + ".nwsapp", CreationCollisionOption.ReplaceExisting);
            using var stream = await file.OpenAsync(FileAccessMode.ReadWrite);

            using var writeStream = stream.GetOutputStreamAt(0);
            using var writer = new DataWriter(writeStream);
            var buffer = new MemoryStream(data);

            var chunk = new byte[1 * 1024];
            var read = 0;

            while ((read = buffer.Read(chunk, 0, chunk.Length)) > 0)
            {
                // The exact-size copy keeps stale bytes from a short final read out of the file;
                // for example, 2500 bytes are written as 1024, 1024 and 452.
                var piece = new byte[read];
                Array.Copy(chunk, 0, piece, 0, read);
                writer.WriteBytes(piece);
            }

            // WriteBytes only buffers the bytes, and StoreAsync moves them into the stream before
            // it is flushed.
            await writer.StoreAsync();
            await writeStream.FlushAsync();
        }
    }
}
