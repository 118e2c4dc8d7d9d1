using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Markup;

namespace NotWindowsStoreMetro.XamlTypeInfo
{
    /// <summary>
    /// Answers XAML type lookups by full name from the app's own types and the runtime's.
    /// </summary>
    public class XamlTypeInfoProvider
    {
        public IXamlType GetXamlTypeByName(string typeName)
        {
            var type = typeof(App).Assembly.GetType(typeName) ?? typeof(Application).Assembly.GetType(typeName);
            return type == null ? null : new XamlType(type);
        }

        private class XamlType : IXamlType
        {
            public XamlType(Type underlyingType)
            {
                UnderlyingType = underlyingType;
            }

            public Type UnderlyingType { get; private set; }

            public object ActivateInstance()
            {
                return Activator.CreateInstance(UnderlyingType);
            }
        }
    }
}
