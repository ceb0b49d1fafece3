// Stand-in for Xamarin.Essentials: the device APIs the app calls, off a phone. The served package
// throws NotImplementedInReferenceAssembly here, so it is replaced. Preferences and the address book
// are files in the phone's data folder (setting DRAMEMEX_PHONE_DATA), so they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("DRAMEMEX_PHONE_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.GetTempPath(), "dramemex-phone");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public static class Preferences
    {
        private static readonly object _lock = new object();
        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static Dictionary<string, string> Load() =>
            File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue)
        {
            lock (_lock)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// A null value removes the key, as on the phone.
        /// </summary>
        public static void Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }
    }

    public static class DeviceInfo
    {
        public static string Platform => "Linux";
        public static string Model => "Phone stand-in";
        public static Version Version => new Version(1, 0);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public class ContactEmail
    {
        public string EmailAddress { get; set; }
    }

    public class Contact
    {
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public List<ContactEmail> Emails { get; set; } = new List<ContactEmail>();
    }

    public static class Contacts
    {
        /// <summary>
        /// The phone's contact chooser: gets the address book and returns the contact the user picks,
        /// or null when the user cancels. Without one, picking is cancelled.
        /// </summary>
        public static Func<IReadOnlyList<Contact>, Task<Contact>> Chooser { get; set; }

        /// <summary>
        /// The address book is contacts.json in the data folder.
        /// </summary>
        public static async Task<Contact> PickContactAsync()
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "contacts.json");
            var book = File.Exists(path)
                ? JsonSerializer.Deserialize<List<Contact>>(File.ReadAllText(path))
                : new List<Contact>();
            return Chooser == null ? null : await Chooser(book);
        }
    }
}
