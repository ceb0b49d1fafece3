using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DrameMex.Backend;
using DrameMex.Phone;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrameMex.Tests
{
    /// <summary>
    /// One run of the app as the README's start command joins it: a fresh backend stand-in with its
    /// own state file, a phone with its own data folder, and touch by the text shown on screen.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private WebApplication _backend;
        public Store Store { get; private set; }
        public PhoneHost Phone { get; private set; } = new PhoneHost();
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("dramemex-phone").FullName;
        public string Screen { get; private set; }

        public Session(string link = null)
        {
            StartBackend();
            Environment.SetEnvironmentVariable("DRAMEMEX_PHONE_DATA", DataFolder);
            Screen = Phone.Start(link);
        }

        private void StartBackend()
        {
            _backend = BackendHost.Start(stateFile: Path.Combine(DataFolder, "backend.json"));
            Store = BackendHost.StoreOf(_backend);
            var address = BackendHost.AddressOf(_backend);
            Environment.SetEnvironmentVariable("DRAMEMEX_API_URL", address + "/");
            Environment.SetEnvironmentVariable("DRAMEMEX_LINKEDIN_URL", address);
        }

        /// <summary>
        /// Closes the app and starts it again on the same phone, and the same backend or (backend:
        /// true) a new one on the same state file.
        /// </summary>
        public string Restart(string link = null, bool backend = false)
        {
            Phone.Stop();
            if (backend)
            {
                _backend.StopAsync().GetAwaiter().GetResult();
                StartBackend();
            }
            Phone = new PhoneHost();
            return Screen = Phone.Start(link);
        }

        public string Run(string command) => Screen = Phone.Run(command);

        public string Tap(string text) => Run($"tap {Number(text)}");

        public string Type(string text, string value) => Run($"type {Number(text)} {value}");

        public string Menu(string title) => Run($"menu {Number(title, "menu ")}");

        /// <summary>
        /// The number of the first touchable line on screen that holds the text; the last one for a
        /// popup's button, which lies on top.
        /// </summary>
        public int Number(string text, string prefix = "")
        {
            var numbers = Regex.Matches(Screen, $@"^\s*\[{prefix}(\d+)\] (.*)$", RegexOptions.Multiline)
                .Where(m => m.Groups[2].Value.Contains(text))
                .Select(m => int.Parse(m.Groups[1].Value))
                .ToList();
            Assert.True(numbers.Count > 0, $"nothing to touch with '{text}' on:\n{Screen}");
            return Screen.Contains("---- popup") ? numbers.Last() : numbers.First();
        }

        /// <summary>
        /// From the app-type page: Individual, then the given credentials.
        /// </summary>
        public string LogIn(string email = "anna@example.com", string password = "Anna123!")
        {
            Tap("Individual");
            Type("Username", email);
            Type("Password", password);
            return Tap("Log in");
        }

        public void Dispose()
        {
            Phone.Stop();
            _backend.StopAsync().GetAwaiter().GetResult();
        }
    }
}
