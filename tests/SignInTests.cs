/*
 * Checks sign-in end to end with a fresh Session per test. It covers the app-type choice between
 * the default individual branding and a team access code, logging in, LinkedIn, creating an
 * account, resetting a password and the help pages. Some tests restart the phone, and sometimes
 * the backend, to check what the phone keeps in its preferences file between runs. Outcomes are
 * read from the screen, from the Store's participants, tokens and outbox, and from the saved
 * preferences through the two preference readers.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrameMex.Tests
{
    public class SignInTests
    {
        [Fact]
        public void StartOpensTheSavedLoginWhileValidAndClearsAnExpiredOne()
        {
            using var session = new Session();
            Assert.Contains("==== AppTypePage ====", session.Screen);
            session.LogIn();

            // The saved login still opens the dashboard after both the phone and the backend
            // restart, because the new backend loads the same state file.
            Assert.Contains("==== DashboardPage ====", session.Restart(backend: true));

            // All tokens are dated a minute in the past under the Store's gate, so the next start
            // finds the saved login expired.
            lock (session.Store.Gate) session.Store.Tokens.ForEach(t => t.Expires = DateTime.Now.AddMinutes(-1));
            var screen = session.Restart();
            Assert.Contains("==== AppTypePage ====", screen);
            Assert.Contains("Your login has expired. Please login again", screen);
            // The expired login is removed from the preferences, so the third start shows no
            // expiry message.
            Assert.DoesNotContain("SavedUserKey", File.ReadAllText(Path.Combine(session.DataFolder, "preferences.json")));

            screen = session.Restart();
            Assert.Contains("==== AppTypePage ====", screen);
            Assert.DoesNotContain("expired", screen);
        }

        [Fact]
        public void IndividualGivesTheDefaultOrganisationAndThemeThenTheLoginPage()
        {
            using var session = new Session();

            var screen = session.Tap("Individual");

            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("DrameMex", screen);
            Assert.Contains("LinkedIn", screen);
            // The saved theme's button colour equals the backend's default Private theme.
            Assert.Equal((string)session.Store.DefaultThemes["Private"]["ButtonBackgroundColor"], (string)SavedTheme(session)["ButtonBackgroundColor"]);
        }

        [Fact]
        public void CommercialAccessCodeGivesTheTeamsBrandingAndAWrongCodeIsRefused()
        {
            using var session = new Session();
            session.Tap("Commercial");
            // The code is sent from the app-type page. A wrong code keeps the app there and shows
            // a message.
            session.Type("Enter code", "NOPE2026");
            var screen = session.Tap("\\uf061");
            Assert.Contains("==== AppTypePage ====", screen);
            Assert.Contains("Incorrect access code", screen);

            session.Type("Enter code", "ACME2026");
            screen = session.Tap("\\uf061");

            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("Acme AB", screen);
            // A team's login page carries the team's name and has no LinkedIn sign-in.
            Assert.DoesNotContain("LinkedIn", screen);
            var team = session.Store.Organisations.SelectMany(o => o.Teams).Single(t => t.AccessCode == "ACME2026");
            Assert.Equal("#E4572E", (string)SavedTheme(session)["ButtonBackgroundColor"]);
            // The team's logo is saved as Base64 text under the logo.png key.
            Assert.Equal(Convert.ToBase64String(team.Logo), SavedPreference(session, "logo.png"));
        }

        [Fact]
        public void ACommercialLoginStartsAgainWithItsTeam()
        {
            using var session = new Session();
            session.Type("Enter code", "ACME2026");
            session.Tap("\\uf061");
            session.Type("Username", "bob@acme.example");
            session.Type("Password", "Bob123!");
            Assert.Contains("==== DashboardPage ====", session.Tap("Log in"));

            // A restart without a backend restart keeps both the backend and the phone data
            // folder, so the saved team login opens its dashboard again.
            var screen = session.Restart();

            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Contains("Intranet", screen);
        }

        [Fact]
        public void LogInWithRightCredentialsOpensTheDashboard()
        {
            using var session = new Session();

            var screen = session.LogIn();

            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Contains("Leadership 360", screen);
        }

        [Fact]
        public void LogInWithWrongCredentialsShowsLoginFailed()
        {
            using var session = new Session();

            var screen = session.LogIn(password: "Wrong123!");

            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("Login failed", screen);
            Assert.Contains("Incorrect username or password", screen);
            // A failed login leaves no token in the Store.
            Assert.Empty(session.Store.Tokens);
        }

        [Fact]
        public void CreateAccountLogsTheNewAccountInToTheDashboard()
        {
            using var session = new Session();
            session.Type("Enter code", "ACME2026");
            session.Tap("\\uf061");
            session.Tap("Create account");
            FillAccount(session, "Lisa", "Lind", "lisa@example.com", "Lisa123!", "Lisa123!");
            // Tapping the checkbox accepts the agreement terms, which Create requires.
            session.Tap("checkbox");

            var screen = session.Tap("Create");

            Assert.Contains("==== DashboardPage ====", screen);
            var lisa = session.Store.ParticipantByEmail("lisa@example.com");
            Assert.NotNull(lisa);
            Assert.Equal(("Lisa", "Lind", "Lisa123!", 2), (lisa.FirstName, lisa.LastName, lisa.Password, lisa.OrganisationID));
        }

        [Fact]
        public void CreateAccountRefusesEachMissingOrWrongField()
        {
            using var session = new Session();
            session.Tap("Individual");
            session.Tap("Create account");
            // The participant count is kept to show later that no refused attempt adds an account.
            var count = session.Store.Participants.Count;

            // All the faults are filled in at once, and each fix reveals the next refusal. The
            // order of checks is therefore passwords, mail, first name, last name and then the
            // agreement.
            FillAccount(session, "", "", "lisa@example", "Lisa123!", "Lisa124!");
            AssertRefused(session, "Passwords are not the same");
            session.Type("Confirm password", "Lisa123!");
            AssertRefused(session, "Mail address is incorrect");
            session.Type("Mail", "lisa@example.com");
            AssertRefused(session, "First name is required");
            session.Type("First name", "Lisa");
            AssertRefused(session, "Last name is required");
            session.Type("Last name", "Lind");
            AssertRefused(session, "You have not accepted the agreement terms");

            Assert.Equal(count, session.Store.Participants.Count);
        }

        [Fact]
        public void CreateAccountInAFullOrganisationShowsMaximumReached()
        {
            using var session = new Session();
            // This code's team already holds its maximum of one participant, so Create account is
            // refused before the form opens.
            session.Type("Enter code", "TINY2026");
            session.Tap("\\uf061");

            var screen = session.Tap("Create account");

            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("Maximum reached", screen);
            Assert.Contains("The maximum number of participants (1) has been reached", screen);
        }

        [Fact]
        public void ResetPasswordSendsTheMailAndReturnsToTheLoginPage()
        {
            using var session = new Session();
            session.Tap("Individual");
            session.Tap("Forgot password?");
            session.Type("Email", "anna@example.com");

            var screen = session.Tap("Reset Password");

            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("Reset password email sent", screen);
            // Exactly one mail is sent, addressed to the account and titled Reset your password.
            var mail = Assert.Single(session.Store.Outbox);
            Assert.Equal(("anna@example.com", "Reset your password"), (mail.To, mail.Subject));
        }

        [Fact]
        public void ResetPasswordRefusesABadOrUnknownMail()
        {
            using var session = new Session();
            session.Tap("Individual");
            session.Tap("Forgot password?");

            // A malformed mail is refused with a popup. An unknown mail keeps the reset page open
            // with its own message and sends nothing.
            session.Type("Email", "anna@example");
            var screen = session.Tap("Reset Password");
            Assert.Contains("Incorrect email address", screen);
            session.Tap("OK");

            session.Type("Email", "nobody@example.com");
            screen = session.Tap("Reset Password");
            Assert.Contains("==== ResetPasswordPage ====", screen);
            Assert.Contains("No account uses this mail address", screen);
            Assert.Empty(session.Store.Outbox);
        }

        [Fact]
        public void LinkedInSignInAddsTheAccountAndOpensTheDashboardOrCancelReturnsToLogin()
        {
            using var session = new Session();
            session.Tap("Individual");
            Assert.Contains("==== LinkedInLoginPage ====", session.Tap("LinkedIn"));
            // The linkedin command gives the sign-in result: cancel returns to the login page,
            // while a token followed by an expiry in seconds completes the sign-in.
            Assert.Contains("==== LogInPage ====", session.Run("linkedin cancel"));

            session.Tap("LinkedIn");
            var screen = session.Run("linkedin li-token-lars 5184000");

            Assert.Contains("==== DashboardPage ====", screen);
            var lars = session.Store.ParticipantByEmail("lars@example.com");
            Assert.NotNull(lars);
            // A new LinkedIn account adds a participant with the profile's names and the access
            // token.
            Assert.Equal(("Lars", "Larsson", "li-token-lars"), (lars.FirstName, lars.LastName, lars.AccessTokenLinkedIn));
        }

        [Fact]
        public void LinkedInSignInRefusesAnUnknownTokenAndUpdatesAnExistingAccount()
        {
            using var session = new Session();
            session.Tap("Individual");
            session.Tap("LinkedIn");
            var count = session.Store.Participants.Count;

            // A token with no known profile is refused with an error popup.
            var screen = session.Run("linkedin li-token-nobody 5184000");
            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("LinkedIn Error", screen);
            session.Tap("OK");

            session.Tap("LinkedIn");
            // An expiry that is not a number is refused as well.
            screen = session.Run("linkedin li-token-anna soon");
            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("LinkedIn Error", screen);
            session.Tap("OK");

            session.Tap("LinkedIn");
            Assert.Contains("==== DashboardPage ====", session.Run("linkedin li-token-anna 5184000"));
            // Signing in as an existing account adds no participant and stores the new token on
            // that account.
            Assert.Equal(count, session.Store.Participants.Count);
            Assert.Equal("li-token-anna", session.Store.ParticipantByEmail("anna@example.com").AccessTokenLinkedIn);
        }

        [Fact]
        public void HelpAndLegalTermsOpenTheWebPageAndItsBackReturnsToLogin()
        {
            using var session = new Session();
            session.Tap("Individual");

            var screen = session.Tap("Need help");
            Assert.Contains("==== WebViewPage ====", screen);
            Assert.Contains("web: https://www.vendor.example/userguide", screen);
            // The back button, shown by its escaped glyph text, returns from the web page to the
            // login page.
            Assert.Contains("==== LogInPage ====", session.Tap("\\uf060"));

            session.Tap("Create account");
            // Legal terms opens from the create-account form, but back still returns to the login
            // page.
            screen = session.Tap("Legal terms");
            Assert.Contains("==== WebViewPage ====", screen);
            Assert.Contains("web: https://www.brightpath.example/termsofuse", screen);
            Assert.Contains("==== LogInPage ====", session.Tap("\\uf060"));
        }

        /// <summary>
        /// Each field is typed by its label, and an empty value still runs a type command.
        /// </summary>
        private static void FillAccount(Session session, string first, string last, string mail, string password, string confirm)
        {
            session.Type("First name", first);
            session.Type("Last name", last);
            session.Type("Mail", mail);
            session.Type("Password", password);
            session.Type("Confirm password", confirm);
        }

        private static void AssertRefused(Session session, string message)
        {
            // Each refusal must keep the create-account page showing the message. OK then
            // dismisses the popup so the next field can be typed.
            var screen = session.Tap("Create");
            Assert.Contains("==== CreateAccountPage ====", screen);
            Assert.Contains(message, screen);
            session.Tap("OK");
        }

        private static string SavedPreference(Session session, string key) =>
            (string)JObject.Parse(File.ReadAllText(Path.Combine(session.DataFolder, "preferences.json")))[key];

        /// <summary>
        /// The theme is stored as a JSON string inside the preferences, so it is parsed a second
        /// time.
        /// </summary>
        private static JObject SavedTheme(Session session) => JObject.Parse(SavedPreference(session, "theme.json"));
    }
}
