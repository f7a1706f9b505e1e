// Stand-in of the phone's IsolatedStorageSettings: a dictionary that Save() writes to a file in
// the application's isolated store, read back by the next process.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                    applicationSettings.Load();
                }
                return applicationSettings;
            }
        }

        // Throws KeyNotFoundException for a missing key.
        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        // Throws ArgumentException for an existing key.
        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public void Save()
        {
            // Values are stored as invariant-culture text with their type name and rebuilt by
            // Convert.ChangeType, where the phone's class serializes them with
            // DataContractSerializer.
            var doc = new XElement("settings", values.Select(v => new XElement("setting",
                new XAttribute("key", v.Key),
                new XAttribute("type", v.Value == null ? "" : v.Value.GetType().FullName),
                Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, store))
            {
                doc.Save(stream);
            }
        }

        /// <summary>
        /// The phone's class has no such member: clearing the instance makes the next
        /// ApplicationSettings read load the file again.
        /// </summary>
        internal static void Reload()
        {
            applicationSettings = null;
        }

        private void Load()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, store))
                {
                    foreach (XElement setting in XElement.Load(stream).Elements("setting"))
                    {
                        string type = (string)setting.Attribute("type");
                        values[(string)setting.Attribute("key")] = type == ""
                            ? null
                            : Convert.ChangeType(setting.Value, Type.GetType(type), CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
