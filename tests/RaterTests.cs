/*
 * Drives the app end to end through a Session to check the rater features of an ongoing round:
 * adding and importing raters, listing and editing them, rating oneself, and opening the mailed
 * rater link. Each test starts from OngoingRound, which logs in with a team access code and starts
 * a round. The test then acts only by tapping, typing and picking lines it finds by their shown
 * text. Results are read both from the rendered screen and from the backend Store, and the helpers
 * take the started round to be round 2 and the self-rating row to have RaterTypeID 3.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DrameMex.Mobile;
using Xunit;

namespace DrameMex.Tests
{
    /// <summary>
    /// Raters and rating: add, import and update raters, manage raters, rate yourself,
    /// and the rater link.
    /// </summary>
    public class RaterTests
    {
        // ---- add a rater, import a contact ----

        [Fact]
        public void AddedAndImportedRatersAreInvitedAndCountedByTheRound()
        {
            using var session = OngoingRound();
            // The contact list is written into the phone's data folder before the import is
            // opened. It holds one contact with one mail address for the import to fill into the
            // form.
            File.WriteAllText(Path.Combine(session.DataFolder, "contacts.json"),
                "[{\"GivenName\":\"Dana\",\"FamilyName\":\"Dahl\",\"Emails\":[{\"EmailAddress\":\"dana@example.com\"}]}]");

            AddRater(session, "Carl Carlsson", "carl@example.com", "Manager");
            session.Tap("Add rater");
            session.Tap("Import contact");
            // The command "1" is run on the import screen, and the assertions that follow check
            // that it filled the name and mail entries from the written contact.
            var screen = session.Run("1");
            Assert.Contains("entry : Dana Dahl", screen);
            Assert.Contains("entry : dana@example.com", screen);
            // The type picker is found by its "{Colleague |" text. Choosing "Contacts" counts the
            // imported rater under the Customers row, and the Store check below shows it stored as
            // RaterTypeID 5.
            Pick(session, "{Colleague |", "Contacts");
            screen = session.Tap("Send invitation");

            Assert.Contains("==== OnGoingRoundPage ====", screen);
            // Two raters are invited and none has answered. The Managers row counts the first
            // rater, Customers counts the imported one, and Colleagues stays 0/0, so each row
            // counts only its own type.
            Assert.Equal("0/2", Total(screen, "Total responses"));
            Assert.Equal("0/1", Total(screen, "Managers"));
            Assert.Equal("0/1", Total(screen, "Customers"));
            Assert.Equal("0/0", Total(screen, "Colleagues"));
            // RatersOfRound leaves out the self-rating row, so only the two invited raters remain,
            // in the order they were added.
            var raters = RatersOfRound(session);
            Assert.Equal(new[] { ("Carl", "Carlsson", "carl@example.com", 4), ("Dana", "Dahl", "dana@example.com", 5) },
                raters.Select(r => (r.FirstName, r.LastName, r.Email, r.RaterTypeID)));
            // Each send mails one invitation to that rater, in the order of sending.
            Assert.Equal(new[] { "carl@example.com", "dana@example.com" }, session.Store.Outbox.Select(m => m.To));
        }

        // ---- manage raters, update one ----

        [Fact]
        public void ManageRatersGroupsByTypeAndUpdatesTheTappedRater()
        {
            using var session = OngoingRoundWithRaters();

            var screen = session.Tap("Manage raters");
            // Manage raters lists each rater as a touchable item under a heading for its type,
            // showing its name and mail.
            Assert.Matches(@"group: Manager\s+\[\d+\] item\s+Carl Carlsson\s+carl@example.com", screen);
            Assert.Matches(@"group: Subordinate\s+\[\d+\] item\s+Sue Sub\s+sue@example.com", screen);

            // The same manager is opened twice with back in between, which checks that the list is
            // still usable after returning from the edit page.
            Assert.Contains("entry : Carl Carlsson", TapAfter(session, "group: Manager", "item"));
            session.Run("back");
            Assert.Contains("entry : Carl Carlsson", TapAfter(session, "group: Manager", "item"));
            session.Run("back");

            // The edit page opens with the rater's type preselected and its first and last name
            // joined in one entry.
            screen = TapAfter(session, "group: Subordinate", "item");
            Assert.Contains("==== AddOrUpdateRaterPage ====", screen);
            Assert.Contains("Update rater", screen);
            Assert.Contains("picker : Subordinate {", screen);
            Assert.Contains("entry : Sue Sub", screen);
            // The name is typed as one entry, and the Store check below shows it split at the
            // space into a first and a last name.
            TypeAfter(session, "Name", "Susan Sund");
            Pick(session, "{Colleague |", "Colleague");
            screen = session.Tap("Update rater");

            Assert.Contains("==== OnGoingRoundPage ====", screen);
            Assert.Equal("0/2", Total(screen, "Total responses"));
            // Moving the rater to Colleague moves its count out of Subordinates. The total stays
            // 0/2 and the rater count stays 2, so an update changes the row in place and adds no
            // rater.
            Assert.Equal("0/1", Total(screen, "Colleagues"));
            Assert.Equal("0/0", Total(screen, "Subordinates"));
            var sue = RatersOfRound(session).Single(r => r.Email == "sue@example.com");
            Assert.Equal(("Susan", "Sund", 1), (sue.FirstName, sue.LastName, sue.RaterTypeID));
            Assert.Equal(2, RatersOfRound(session).Count);
            Assert.Matches(@"group: Colleague\s+\[\d+\] item\s+Susan Sund", session.Tap("Manage raters"));

            // The rater is now found under the Colleague heading.
            TapAfter(session, "group: Colleague", "item");
            TypeAfter(session, "Name", "Susan");
            session.Tap("Update rater");
            sue = RatersOfRound(session).Single(r => r.Email == "sue@example.com");
            // A name with no space is stored whole as the first name, with an empty last name.
            Assert.Equal(("Susan", ""), (sue.FirstName, sue.LastName));
        }

        // ---- rate yourself ----

        [Fact]
        public void RateYourselfStepsThroughEveryStatementAndPostsTheAnswers()
        {
            using var session = OngoingRound();

            session.Tap("Rate yourself");
            // RateAll answers every statement with score 4, or with the note for open-text
            // statements, and ends by tapping Finish.
            var screen = RateAll(session, "Keep helping");

            Assert.Contains("==== OnGoingRoundPage ====", screen);
            Assert.Contains("Results overview", screen);
            // After rating, the self-rating action is gone and the results overview takes its
            // place.
            Assert.DoesNotContain("Rate yourself", screen);
            // The self-rating is stored as a rater of the round with type 3 and the logged-in
            // user's mail, and it is marked completed.
            var self = session.Store.Raters.Single(r => r.QuestionnaireRoundID == 2 && r.RaterTypeID == 3);
            Assert.Equal("bob@acme.example", self.Email);
            Assert.NotNull(self.CompletedDate);
            // Statements 201 to 204 are scored, and button 4 stores option 10 with no text.
            // Statement 205 is open text and stores option 0 with the note.
            Assert.Equal(new[] { (201, 10, (string)null), (202, 10, null), (203, 10, null), (204, 10, null), (205, 0, "Keep helping") },
                session.Store.Answers.Where(a => a.RaterID == self.RaterID).Select(a => (a.StatementID, a.StatementOptionID, a.OpenTextAnswer)));
        }

        // ---- the rater link ----

        [Fact]
        public void RaterLinkWhileRunningRatesTheRoundThanksAndReturnsToLogin()
        {
            using var session = OngoingRound();
            AddRater(session, "Carl Carlsson", "carl@example.com", "Manager");
            // The link comes from the invitation mail. The user logs out first so that the link is
            // opened with no one logged in.
            var link = LinkFromOutbox(session);
            session.Menu("Log out");

            var screen = session.Run("link " + link);
            Assert.Contains("==== RatePage ====", screen);
            Assert.Contains("Evaluate Bob Berg based on...", screen);
            screen = RateAll(session, "More meetings");

            Assert.Contains("==== ThankYouPage ====", screen);
            Assert.Contains("Thank you for your participation", screen);
            var carl = RatersOfRound(session).Single();
            Assert.NotNull(carl.CompletedDate);
            // One answer per statement, five in all, is stored against the invited rater.
            Assert.Equal(5, session.Store.Answers.Count(a => a.RaterID == carl.RaterID));

            // Done leads to the login page, which still carries the team's name.
            screen = session.Tap("Done");
            Assert.Contains("==== LogInPage ====", screen);
            Assert.Contains("Acme AB", screen);
        }

        [Fact]
        public void RaterLinkMailedBeforeABackendRestartOpensTheRoundInTheRatersLanguageWithTheTeamsBranding()
        {
            using var session = OngoingRound();
            // The rater is invited in Swedish, so the mailed link carries that language.
            AddRater(session, "Sven Ek", "sven@example.com", "Colleague", "Swedish");
            session.Menu("Log out");

            // The phone and the backend are both stopped, and new ones start on the same state
            // file, opening the link mailed before. The round and the rater must therefore come
            // from the saved state.
            var screen = session.Restart(LinkFromOutbox(session), backend: true);

            Assert.Contains("==== RatePage ====", screen);
            // The category and statement texts come in the rater's language, while the evaluate
            // line stays in English.
            Assert.Contains("Lagarbete", screen);
            Assert.Contains("Hjälper kollegor vid behov", screen);
            Assert.Contains("Evaluate Bob Berg based on...", screen);
            // The team's colour and organisation are loaded from the link even though no one is
            // logged in.
            Assert.Equal("#E4572E", App.CurrentUser.StyleTheme.Colors.ButtonBackgroundColor);
            Assert.Equal("Acme AB", App.CurrentUser.Organization.Name);
        }

        // ---- rules and refusals ----

        [Fact]
        public void AddRaterRefusesAnEmptyNameABadMailAndYourself()
        {
            using var session = OngoingRound();
            session.Tap("Add rater");

            // The empty name is refused before the mail is looked at.
            Assert.Contains("Please enter a name of the rater", session.Tap("Send invitation"));
            session.Tap("OK");
            TypeAfter(session, "Name", "Bob Self");
            TypeAfter(session, "Mail", "bob@acme");
            Assert.Contains("Incorrect email address", session.Tap("Send invitation"));
            session.Tap("OK");
            TypeAfter(session, "Mail", "bob@acme.example");
            var screen = session.Tap("Send invitation");

            // The user's own mail is refused, and the form stays open.
            Assert.Contains("You cant add yourself as a rater", screen);
            Assert.Contains("==== AddOrUpdateRaterPage ====", screen);
            session.Tap("OK");
            // The self check ignores letter case, because the same mail in other case is refused
            // as well.
            TypeAfter(session, "Mail", "BOB@Acme.example");
            Assert.Contains("You cant add yourself as a rater", session.Tap("Send invitation"));
            // No refused attempt stores a rater or sends a mail.
            Assert.Empty(RatersOfRound(session));
            Assert.Empty(session.Store.Outbox);
        }

        [Fact]
        public void RatingNeedsAScoreBeforeNextAndSendsTheChosenOptions()
        {
            using var session = OngoingRound();
            session.Tap("Rate yourself");

            Assert.Contains("You must enter a score before proceeding", session.Tap("Next"));
            session.Tap("OK");
            // Tapping button 4 shows its label, and tapping it again clears the choice, so Next is
            // refused once more.
            session.Tap("button 4");
            Assert.Contains("Effective", session.Screen);
            session.Tap("button 4");
            Assert.Contains("You must enter a score before proceeding", session.Tap("Next"));
            session.Tap("OK");
            // The statements get button 1, button 6, N/A and button 3 in turn. The fifth statement
            // is the last, so Next on the fourth shows Finish.
            session.Tap("button 1");
            session.Tap("Next");
            session.Tap("button 6");
            session.Tap("Next");
            session.Tap("N/A");
            session.Tap("Next");
            session.Tap("button 3");
            Assert.Contains("button Finish", session.Tap("Next"));
            // Previous returns to the fourth statement with its choice kept, and Next replaces
            // Finish because that statement is no longer the last.
            var screen = session.Tap("Previous");
            Assert.Contains("Delivers on time", screen);
            Assert.Contains("Fairly effective", screen);
            Assert.Contains("button Next", screen);
            Assert.DoesNotContain("Finish", screen);
            session.Tap("Next");
            Assert.Contains("==== OnGoingRoundPage ====", session.Tap("Finish"));

            var self = session.Store.Raters.Single(r => r.QuestionnaireRoundID == 2 && r.RaterTypeID == 3);
            // In this data, button 1 stores option 7, button 6 stores 12, N/A stores 13, button 3
            // stores 9 and the open-text statement stores 0. With button 4 giving 10 above, each
            // button n maps to option 6 + n.
            Assert.Equal(new[] { 7, 12, 13, 9, 0 },
                session.Store.Answers.Where(a => a.RaterID == self.RaterID).Select(a => a.StatementOptionID));
        }

        [Fact]
        public void MalformedRaterLinksAreRefused()
        {
            // A start link that lacks the round, participant and language parameters leaves the
            // app on the app-type page.
            using var session = new Session("https://app.example/rate?raterId=1&questionnaireId=1");
            Assert.Contains("==== AppTypePage ====", session.Screen);

            // One link lacks a parameter, one has a non-numeric rater ID and one has no query.
            // Each is refused with a popup on the app-type page, and OK dismisses it before the
            // next link.
            foreach (var link in new[]
            {
                "https://app.example/rate?raterId=1&questionnaireId=1&questionnaireRoundId=1&participantId=2",
                "https://app.example/rate?raterId=x&questionnaireId=1&questionnaireRoundId=1&participantId=2&languageId=1",
                "https://app.example/rate"
            })
            {
                var screen = session.Run("link " + link);
                Assert.Contains("Could not open link", screen);
                Assert.Contains("==== AppTypePage ====", screen);
                session.Tap("OK");
            }
        }

        // ---- helpers ----

        /// <summary>Bob of the Acme team logged in, a new round of Teamwork started: the ongoing-round page.</summary>
        private static Session OngoingRound()
        {
            // The access code is typed on the app-type page and sent with the button whose shown
            // text is that escaped glyph.
            var session = new Session();
            session.Type("Enter code", "ACME2026");
            session.Tap("\\uf061");
            session.Type("Username", "bob@acme.example");
            session.Type("Password", "Bob123!");
            session.Tap("Log in");
            // The first "Start new round" line below the Teamwork line is tapped, which starts the
            // round for that questionnaire.
            TapAfter(session, "Teamwork", "Start new round");
            Assert.Contains("==== OnGoingRoundPage ====", session.Tap("Start Questionnaire"));
            return session;
        }

        private static Session OngoingRoundWithRaters()
        {
            var session = OngoingRound();
            AddRater(session, "Carl Carlsson", "carl@example.com", "Manager");
            AddRater(session, "Sue Sub", "sue@example.com", "Subordinate");
            return session;
        }

        private static void AddRater(Session session, string name, string mail, string type, string language = "English")
        {
            session.Tap("Add rater");
            Pick(session, "{Colleague |", type);
            Pick(session, "picker Language", language);
            TypeAfter(session, "Name", name);
            TypeAfter(session, "Mail", mail);
            // The helper requires a return to the ongoing-round page, so a refused rater fails the
            // test here.
            Assert.Contains("==== OnGoingRoundPage ====", session.Tap("Send invitation"));
        }

        /// <summary>Scores 4 on every scored statement, checking each comes in the questionnaire's order, and types the note into text ones.</summary>
        private static string RateAll(Session session, string note)
        {
            // Statements are listed in category order, and within each category in statement
            // order. A category of type 2 marks its statements as open text, and each text is read
            // with In(1).
            var statements = session.Store.Questionnaire(2).Categories
                .SelectMany(c => c.Statements.Select(st => (Open: c.CategoryTypeId == 2, Text: st.Text.In(1)))).ToList();
            var screen = session.Screen;
            foreach (var (open, text) in statements)
            {
                Assert.Contains(text, screen);
                if (open) session.Type("Please add some notes", note);
                else session.Tap("button 4");
                // The last statement is recognised by matching the last entry's text, and it gets
                // Finish instead of Next.
                screen = session.Tap(text == statements.Last().Text ? "Finish" : "Next");
            }
            return screen;
        }

        /// <summary>
        /// These are the raters of round 2 except type 3, the self-rating row.
        /// </summary>
        private static System.Collections.Generic.List<Backend.Rater> RatersOfRound(Session session) =>
            session.Store.Raters.Where(r => r.QuestionnaireRoundID == 2 && r.RaterTypeID != 3).ToList();

        /// <summary>
        /// Takes the first rater link in the body of the most recently sent mail, or an empty
        /// string if the body holds none.
        /// </summary>
        private static string LinkFromOutbox(Session session) =>
            Regex.Match(session.Store.Outbox.Last().Body, @"https://app\.example/rate\?\S+").Value;

        /// <summary>"count/total" of a rater-type row on the ongoing-round page.</summary>
        private static string Total(string screen, string title)
        {
            // Matches four lines in a row: the title alone, the count, a slash and the total. For
            // the lines "Managers", "0", "/", "1" it returns "0/1". The title is placed into the
            // pattern as it is.
            var m = Regex.Match(screen, $@"^\s*{title}\n\s*(\d+)\n\s*/\n\s*(\d+)$", RegexOptions.Multiline);
            Assert.True(m.Success, $"no total for {title} on:\n{screen}");
            return $"{m.Groups[1].Value}/{m.Groups[2].Value}";
        }

        /// <summary>
        /// The picker is the first touchable line holding the picker text, or the last such line
        /// while a popup is shown.
        /// </summary>
        private static void Pick(Session session, string picker, string item) =>
            session.Run($"pick {session.Number(picker)} {item}");

        /// <summary>Types into the entry shown right under the label (the rater page's entries have no placeholder).</summary>
        private static void TypeAfter(Session session, string label, string value) =>
            session.Run($"type {NumberAfter(session, label, "")} {value}");

        /// <summary>
        /// Taps the first touchable line below the label that holds the text, which is how items
        /// under a group heading are reached.
        /// </summary>
        private static string TapAfter(Session session, string label, string text) =>
            session.Run($"tap {NumberAfter(session, label, text)}");

        /// <summary>The first touchable line holding the text that comes after the line holding the label.</summary>
        private static int NumberAfter(Session session, string label, string text)
        {
            var lines = session.Screen.Split('\n');
            // An exact trimmed match of the label is preferred, so a label that also appears
            // inside longer lines is found on its own line. A line that merely contains the label
            // counts only if no exact match exists.
            var from = System.Array.FindIndex(lines, l => l.Trim() == label);
            if (from < 0) from = System.Array.FindIndex(lines, l => l.Contains(label));
            Assert.True(from >= 0, $"no '{label}' on:\n{session.Screen}");
            // Only lines shaped "[n] text" can be touched, and n is the number that tap and type
            // commands take. With an empty text the first touchable line below the label is used,
            // and First throws if none follows.
            var m = lines.Skip(from + 1).Select(l => Regex.Match(l, @"^\s*\[(\d+)\] (.*)$"))
                .First(x => x.Success && x.Groups[2].Value.Contains(text));
            return int.Parse(m.Groups[1].Value);
        }
    }
}
