// Stand-in for the non-visual parts of the Windows 8 Developer Preview runtime that the store app calls.
// There is no display device here: the orientation is landscape, the layout full screen, with no events.
using System.Text.Json;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Foundation.Collections
{
    /// <summary>
    /// A plain dictionary here; the Windows PropertySet is an observable map that raises
    /// MapChanged.
    /// </summary>
    public class PropertySet : Dictionary<string, object> { }
}

namespace Windows.ApplicationModel.Activation
{
    public class LaunchActivatedEventArgs { }
}

namespace Windows.Storage
{
    public enum CreationCollisionOption { ReplaceExisting }
    public enum FileAccessMode { ReadWrite }

    public static class KnownFolders
    {
        public static StorageFolder DocumentsLibrary =>
            new(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create));
    }

    public class StorageFolder(string path)
    {
        // Replaces the file, open until its stream is disposed; other processes may read, rename and delete it meanwhile.
        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options) => Task.FromResult(
            new StorageFile(new FileStream(Path.Combine(path, desiredName), FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete)));
    }

    public class StorageFile(FileStream stream)
    {
        /// <summary>
        /// Ignores accessMode and returns the one stream the file was created with on every call,
        /// so once it is disposed every later call gets a closed stream. Windows opens a new stream
        /// on each call.
        /// </summary>
        public Task<FileStream> OpenAsync(FileAccessMode accessMode) => Task.FromResult(stream);
    }
}

namespace Windows.Storage.Streams
{
    public static class RandomAccessStream
    {
        public static Stream GetOutputStreamAt(this Stream stream, ulong position)
        {
            stream.Position = (long)position;
            return stream;
        }
    }

    public class DataWriter(Stream stream) : IDisposable
    {
        private readonly MemoryStream _buffer = new();
        public void WriteBytes(byte[] value) => _buffer.Write(value);

        public Task<uint> StoreAsync()
        {
            var length = (uint)_buffer.Length;
            _buffer.WriteTo(stream);
            _buffer.SetLength(0);
            return Task.FromResult(length);
        }

        // Closes the stream that it writes to.
        public void Dispose() => stream.Dispose();
    }
}

namespace Windows.Data.Json
{
    public class JsonValue(JsonElement element)
    {
        internal readonly JsonElement Element = element;
        public JsonObject GetObject() => new(Element);
    }

    public class JsonObject(JsonElement element) : JsonValue(element)
    {
        public string GetNamedString(string name) => Element.GetProperty(name).GetString();
        public double GetNamedNumber(string name) => Element.GetProperty(name).GetDouble();
    }

    public class JsonArray(string text) : List<JsonValue>(JsonDocument.Parse(text).RootElement.EnumerateArray().Select(e => new JsonValue(e)));
}

namespace System.Net.Http
{
    public static class HttpContentReaders
    {
        public static string ReadAsString(this HttpContent content) => content.ReadAsStringAsync().Result;
        public static byte[] ReadAsByteArray(this HttpContent content) => content.ReadAsByteArrayAsync().Result;
    }
}

namespace Windows.Graphics.Display
{
    public enum DisplayOrientations { Landscape, Portrait, PortraitFlipped }
    public delegate void DisplayPropertiesEventHandler(object sender);

    public static class DisplayProperties
    {
        public static DisplayOrientations CurrentOrientation => DisplayOrientations.Landscape;
        public static event DisplayPropertiesEventHandler OrientationChanged { add { } remove { } }
    }
}

namespace Windows.UI.ViewManagement
{
    public enum ApplicationLayoutState { FullScreen, Filled, Snapped }
    public class ApplicationLayoutChangedEventArgs { }

    public class ApplicationLayout
    {
        public static ApplicationLayoutState Value => ApplicationLayoutState.FullScreen;
        public static ApplicationLayout GetForCurrentView() => new();
        public event Foundation.TypedEventHandler<ApplicationLayout, ApplicationLayoutChangedEventArgs> LayoutChanged { add { } remove { } }
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    /// <summary>
    /// Only holds the URI. The XAML BitmapImage downloads and decodes the image.
    /// </summary>
    public class BitmapImage(Uri uriSource)
    {
        public Uri UriSource => uriSource;
    }
}

namespace Windows.UI.Xaml.Markup
{
    public interface IComponentConnector
    {
        void Connect(int connectionId, object target);
    }

    public interface IXamlType
    {
        Type UnderlyingType { get; }
        object ActivateInstance();
    }

    public struct XmlnsDefinition { }

    public interface IXamlMetadataProvider
    {
        IXamlType GetXamlType(string fullName);
        XmlnsDefinition[] GetXmlnsDefinitions();
    }
}
