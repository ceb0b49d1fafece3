/*
 * Tests the edit-profile page, the shell's menu, reloading the theme, logging out and how texts
 * without a translation reach the server, each through a Session. Besides the screen text, they
 * check the backend Store, the static App.CurrentUser, and the preferences.json that the
 * Essentials stub keeps in the session's data folder, which SavedPreference reads. Some tests
 * change the store under its Gate lock to act as the server changing meanwhile. LogInBob signs in
 * through a team code so that the team's theme and links apply, and Pick sets a picker by its
 * number.
 */
using System;
using System.IO;
using System.Linq;
using DrameMex.Backend;
using DrameMex.Mobile;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrameMex.Tests
{
    /// <summary>
    /// Edit profile, the shell's menu and the texts the app sends to the server.
    /// </summary>
    public class ProfileTests
    {
        // ---- edit profile ----

        [Fact]
        public void EditProfileLoadsThePersonAndSavesChanges()
        {
            using var session = new Session();
            session.LogIn();

            // Menu opens the page from the shell's menu, and the page fills in the person from the
            // server.
            var screen = session.Menu("Edit profile");

            Assert.Contains("==== EditProfilePage ====", screen);
            Assert.Contains("anna@example.com", screen);
            Assert.Contains("entry First name: Anna", screen);
            Assert.Contains("entry Last name: Andersson", screen);
            // A picker shows its label, the chosen item and the options in braces; "-" means
            // nothing is chosen yet, as with Age and Industry.
            Assert.Contains("picker Language: English {English | Swedish}", screen);
            Assert.Contains("picker Gender: Female {Female | Male | Other}", screen);
            Assert.Contains("picker Age: - {Under 30 | 30-44 | 45-59 | 60 or older}", screen);
            Assert.Contains("picker Industry: - {Manufacturing | Retail | Public sector | IT}", screen);
            Assert.Contains("picker Country: Sweden {Sweden | Norway | United Kingdom}", screen);

            session.Type("First name", "Annika");
            session.Type("Password", "New123!");
            session.Type("Confirm password", "New123!");
            Pick(session, "Age", "30-44");
            Pick(session, "Industry", "IT");
            Pick(session, "Country", "Norway");
            screen = session.Tap("Save");

            Assert.Contains("---- popup ToastPopup ----", screen);
            Assert.Contains("Saved successfully", screen);
            var anna = session.Store.ParticipantByEmail("anna@example.com");
            Assert.Equal(("Annika", "Andersson", "New123!"), (anna.FirstName, anna.LastName, anna.Password));
            // Language and gender stay 1 and 1; in this seed data the other ids match the options'
            // positions: 30-44 is 2, IT is 4 and Norway is 2.
            Assert.Equal((1, 1, 2, 4, 2), (anna.LanguageID, anna.GenderID, anna.AgeID, anna.IndustryID, anna.CountryID));
        }

        [Fact]
        public void SavingSwedishReloadsTheTextsAndKeepsThePassword()
        {
            using var session = new Session();
            session.LogIn();
            session.Menu("Edit profile");

            Pick(session, "Language", "Swedish");
            var screen = session.Tap("Save");

            // The toast is already in the newly chosen language.
            Assert.Contains("Sparat", screen);
            Assert.DoesNotContain("Saved successfully", screen);
            var anna = session.Store.ParticipantByEmail("anna@example.com");
            // Swedish is stored as language 4 here, and the password stays because both of its
            // entries were left empty.
            Assert.Equal((4, "Anna123!"), (anna.LanguageID, anna.Password));

            screen = session.Menu("Dashboard");
            Assert.Contains("Starta ny omgång", screen);
            screen = session.Menu("Edit profile");
            // Picker texts are reloaded too, with the options' names in Swedish.
            Assert.Contains("picker Language: Svenska {Engelska | Svenska}", screen);
            Assert.Contains("picker Gender: Kvinna {Kvinna | Man | Annat}", screen);

            // The shell's menu is built once; a new start (saved login) shows it in Swedish.
            screen = session.Restart();
            // Restart starts the app again from the saved login, so the menu is built anew in
            // Swedish.
            Assert.Contains("Redigera profil", screen);
            Assert.Contains("Logga ut", screen);
        }

        [Fact]
        public void PasswordsThatDoNotMatchOrAServerRefusalSaveNothing()
        {
            using var session = new Session();
            session.LogIn();
            session.Menu("Edit profile");
            session.Type("First name", "Annika");

            // Only one of the two entries filled in.
            session.Type("Password", "New123!");
            // With only one entry filled, the passwords count as not the same.
            var screen = session.Tap("Save");
            Assert.Contains("---- popup GeneralErrorDialog ----", screen);
            Assert.Contains("Passwords are not the same", screen);
            session.Tap("OK");

            // Both filled in, not the same.
            session.Type("Confirm password", "New124!");
            screen = session.Tap("Save");
            Assert.Contains("Passwords are not the same", screen);
            Assert.DoesNotContain("Saved successfully", screen);
            session.Tap("OK");

            var anna = session.Store.ParticipantByEmail("anna@example.com");
            // Neither the new name nor either password reached the store.
            Assert.Equal(("Anna", "Anna123!"), (anna.FirstName, anna.Password));

            // Matching passwords, but the server no longer accepts the sign-in.
            session.Type("Confirm password", "New123!");
            // Revoking every token makes the save request fail, and the page shows only a general
            // error.
            lock (session.Store.Gate)
                session.Store.Tokens.ForEach(t => t.Revoked = true);
            screen = session.Tap("Save");
            Assert.Contains("Oops. Something went wrong", screen);
            Assert.DoesNotContain("Saved successfully", screen);
            // anna is the store's own object, so unchanged values show that nothing was saved.
            Assert.Equal(("Anna", "Anna123!"), (anna.FirstName, anna.Password));
        }

        // ---- the shell's menu ----

        [Fact]
        public void ShellMenuOpensThePagesAndTheOrganisationsLinks()
        {
            using var session = new Session();
            // LogInBob returns the screen shown after Log in.
            var screen = LogInBob(session);

            Assert.Contains("==== DashboardPage ====", screen);
            // The menu marks the page shown as current.
            Assert.Contains("[menu 2] Dashboard (current)", screen);

            // The organisation's links open in WebViewPage with their address.
            screen = session.Menu("Intranet");
            Assert.Contains("==== WebViewPage ====", screen);
            Assert.Contains("web: https://intranet.acme.example/", screen);
            // The back glyph returns to the page before.
            screen = session.Tap("\\uf060");
            Assert.Contains("==== DashboardPage ====", screen);

            screen = session.Menu("Feedback guide");
            Assert.Contains("web: https://acme.example/feedback-guide", screen);
            session.Tap("\\uf060");

            screen = session.Menu("Edit profile");
            Assert.Contains("==== EditProfilePage ====", screen);
            Assert.Contains("bob@acme.example", screen);
            screen = session.Menu("Dashboard");
            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Contains("Leadership 360", screen);
        }

        [Fact]
        public void ReloadThemeAppliesTheTeamsNewTheme()
        {
            using var session = new Session();
            LogInBob(session);
            // App.CurrentUser holds the theme loaded at login, with the team's button colour.
            Assert.Equal("#E4572E", App.CurrentUser.StyleTheme.Colors.ButtonBackgroundColor);

            var team = session.Store.Organisations.SelectMany(o => o.Teams).Single(t => t.AccessCode == "ACME2026");
            lock (session.Store.Gate)
            {
                // The team's theme and logo change on the server side, under Gate.
                team.Theme["ButtonBackgroundColor"] = "#123456";
                team.Logo = Images.Logo("#123456");
            }
            var screen = session.Menu("Reload theme");

            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Equal("#123456", App.CurrentUser.StyleTheme.Colors.ButtonBackgroundColor);
            // Reloading also saves the theme in preferences, theme.json as JSON text and logo.png
            // as the logo's bytes in Base64.
            Assert.Equal("#123456", (string)JObject.Parse(SavedPreference(session, "theme.json"))["ButtonBackgroundColor"]);
            Assert.Equal(Convert.ToBase64String(team.Logo), SavedPreference(session, "logo.png"));
        }

        [Fact]
        public void ReloadThemeForAnIndividualTakesTheDefaultPrivateTheme()
        {
            using var session = new Session();
            session.LogIn();

            // Participant 1 signs in without a team, so the Private default theme is the one
            // reloaded.
            lock (session.Store.Gate)
                session.Store.DefaultThemes["Private"]["ButtonBackgroundColor"] = "#654321";
            var screen = session.Menu("Reload theme");

            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Equal("#654321", App.CurrentUser.StyleTheme.Colors.ButtonBackgroundColor);
        }

        [Fact]
        public void LogOutRevokesTheTokenAndClearsTheSavedLogin()
        {
            using var session = new Session();
            session.LogIn();
            // After one login exactly one token exists for participant 1.
            var token = session.Store.Tokens.Single(t => t.ParticipantID == 1);

            var screen = session.Menu("Log out");

            Assert.Contains("==== AppTypePage ====", screen);
            Assert.True(token.Revoked);
            // The stub's Preferences removes a key set to null, and JObject then gives null for
            // it.
            Assert.Null(SavedPreference(session, "SavedUserKey"));
            // A restart without a saved login shows the app type page and no expired-session
            // message.
            screen = session.Restart();
            Assert.Contains("==== AppTypePage ====", screen);
            Assert.DoesNotContain("expired", screen);
        }

        // ---- texts without a translation ----

        [Fact]
        public void AMissingTextIsSentOnceAndThenReadFromTheServer()
        {
            using var session = new Session();
            session.LogIn();
            session.Menu("Edit profile");
            session.Menu("Dashboard");

            // Visiting the pages made the app send the missing text, one row for each language.
            var rows = session.Store.Translations.Where(t => t.Key == "Reload theme").ToList();
            Assert.Equal(session.Store.Languages.Select(l => l.Id).OrderBy(x => x), rows.Select(t => t.LanguageId).OrderBy(x => x));

            // Once known, the app shows the text again (the shell is rebuilt) without sending it.
            lock (session.Store.Gate)
                session.Store.Translations.RemoveAll(t => t.Key == "Reload theme");
            // With the rows removed on the server, the rebuilt menu still shows the text and sends
            // nothing.
            session.Menu("Reload theme");
            Assert.DoesNotContain(session.Store.Translations, t => t.Key == "Reload theme");

            // A later start reads the server's text.
            lock (session.Store.Gate)
                session.Store.Translations.AddRange(session.Store.Languages.Select(l =>
                    new TranslationRow { LanguageId = l.Id, Key = "Reload theme", Translation = "Reload colours" }));
            var screen = session.Restart();
            // The restart shows the server's text, and the row count still equals the number of
            // languages, so nothing was sent again.
            Assert.Contains("Reload colours", screen);
            Assert.Equal(session.Store.Languages.Count, session.Store.Translations.Count(t => t.Key == "Reload theme"));
        }

        private static string LogInBob(Session session)
        {
            session.Type("Enter code", "ACME2026");
            session.Tap("\\uf061");
            session.Type("Username", "bob@acme.example");
            session.Type("Password", "Bob123!");
            return session.Tap("Log in");
        }

        /// <summary>
        /// Looks up the picker's number with Number and passes the item's name to the pick command.
        /// </summary>
        private static string Pick(Session session, string picker, string item) =>
            session.Run($"pick {session.Number("picker " + picker)} {item}");

        /// <summary>
        /// Reads preferences.json straight from disk, so it sees what the app saved; a missing key
        /// gives null.
        /// </summary>
        private static string SavedPreference(Session session, string key) =>
            (string)JObject.Parse(File.ReadAllText(Path.Combine(session.DataFolder, "preferences.json")))[key];
    }
}
