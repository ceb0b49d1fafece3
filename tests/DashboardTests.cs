/*
 * Each test drives the app through a Session: it logs in as participant 1, taps labels, types into
 * entries and runs commands, then checks the screen text each step returns along with the backend
 * Store behind it. To stage what happens elsewhere, such as a round started or a session ended,
 * tests change the store themselves under its Gate lock. SeedRound adds an ongoing round with
 * raters, Flat puts a screen on one line for phrase matching, and DatePickers finds the numbers
 * needed to set dates. The purchase test turns on the static CrossInAppBilling.Current.Paid and
 * resets it in a finally block, because every test shares that object.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DrameMex.Backend;
using Plugin.InAppBilling;
using Xunit;

namespace DrameMex.Tests
{
    /// <summary>
    /// The dashboard and the rounds: cards, buying, starting, previewing, the ongoing round and the
    /// results.
    /// </summary>
    public class DashboardTests
    {
        [Fact]
        public void DashboardShowsRoundsWithDaysLeftAndProgressAndLockedCards()
        {
            using var session = new Session();
            // Questionnaire 2 gets an ongoing round beside the finished round 1 of the seed data;
            // with the seeded dates, 10 days 1 hour of a 14 days 2 hours round have passed, which
            // is the 71% expected below, and 4 days 1 hour are left, shown as 4 days left.
            SeedRound(session.Store, 2);

            var screen = Flat(session.LogIn());

            // The finished card shows the round's end date in yyyy-MM-dd form.
            var finished = session.Store.Round(1).EndDate.ToString("yyyy-MM-dd");
            Assert.Contains($"Leadership 360 Finished {finished} \\uf054 + Start new round", screen);
            Assert.Contains("Teamwork Ongoing 4 days left \\uf054 progress 71% + Start new round", screen);
            // Customer focus has not been bought, so its card ends in the glyph that the buying
            // test checks is gone after payment, not in a start link.
            Assert.Contains("\\uf07a Customer focus \\uf30d", screen);
            Assert.DoesNotContain("There are no questionnaires available", screen);
        }

        [Fact]
        public void BuyingALockedQuestionnaireUnlocksItOnlyWhenTheStorePays()
        {
            using var session = new Session();
            session.LogIn();

            // The billing stub refuses while Paid is false, and the app shows that refusal in a
            // dialog.
            Assert.Contains("The payment was not allowed", session.Tap("Customer focus"));
            Assert.Contains("Customer focus \\uf30d", Flat(session.Tap("OK")));
            // (1, 3) is participant 1 with questionnaire 3, the card tapped; a refused payment
            // stores no purchase row.
            Assert.DoesNotContain((1, 3), session.Store.Purchases.Select(p => (p.ParticipantID, p.QuestionnaireID)));

            string screen;
            try
            {
                // Paid lives on the shared static CrossInAppBilling.Current, so the finally block
                // sets it back even if the tap throws, leaving later tests with a store that
                // refuses.
                CrossInAppBilling.Current.Paid = true;
                screen = Flat(session.Tap("Customer focus"));
            }
            finally
            {
                CrossInAppBilling.Current.Paid = false;
            }

            // Once paid, the card carries a start link instead of the glyph, and the purchase is
            // stored.
            Assert.Contains("\\uf07a Customer focus + Start new round", screen);
            Assert.DoesNotContain("\\uf30d", screen);
            Assert.Contains((1, 3), session.Store.Purchases.Select(p => (p.ParticipantID, p.QuestionnaireID)));
        }

        [Fact]
        public void StartingARoundChecksTheDatesCreatesItOnceAndOpensIt()
        {
            using var session = new Session();
            session.LogIn();
            session.Tap("Start new round");
            // The two numbers address the start and last submission pickers for the date command.
            var (start, last) = DatePickers(session.Screen);

            // Only the start date moves, to 30 days ahead, and the page refuses with the message
            // checked here.
            session.Run($"date {start} {DateTime.Today.AddDays(30):yyyy-MM-dd}");
            Assert.Contains("Start date must be later then the last submission date", session.Tap("Start Questionnaire"));
            // No round was created: none in the store is unfinished.
            Assert.DoesNotContain(session.Store.Rounds, r => r.FinishedDate == null);

            session.Tap("OK");
            // Today as start and twenty days on as last submission pass the check.
            session.Run($"date {start} {DateTime.Today:yyyy-MM-dd}");
            session.Run($"date {last} {DateTime.Today.AddDays(20):yyyy-MM-dd}");
            var screen = session.Tap("Start Questionnaire");

            Assert.Contains("==== OnGoingRoundPage ====", screen);
            Assert.Contains("Ongoing round", screen);
            // Exactly one unfinished round exists, for participant 1 and questionnaire 1, ending
            // on the chosen day; Date drops any time of day.
            var round = Assert.Single(session.Store.Rounds, r => r.FinishedDate == null);
            Assert.Equal((1, 1, DateTime.Today.AddDays(20)), (round.ParticipantID, round.QuestionnaireID, round.LastSubmissionDate.Date));

            session.Run("back");
            // With that round ongoing, Start new round leaves the dashboard in place, and the next
            // line checks that no second round appeared.
            Assert.Contains("==== DashboardPage ====", session.Tap("Start new round"));
            Assert.Single(session.Store.Rounds, r => r.FinishedDate == null);
        }

        [Fact]
        public void PreviewShowsTheStatementsGroupedByCategory()
        {
            using var session = new Session();
            session.LogIn();
            session.Tap("Start new round");

            // Flat joins the page's lines, so one phrase can check the order: each category name
            // followed by its statements, then the comment questions.
            var screen = Flat(session.Tap("Preview Questionnaire"));

            Assert.Contains("==== PreviewQuestionnairePage ====", screen);
            Assert.Contains("Communication Listens actively to others Gives clear instructions Shares information openly " +
                "Decision making Makes timely decisions Explains the reasons behind decisions " +
                "Coaching Gives useful feedback Supports the growth of others " +
                "Comments What should this person keep doing? What could this person improve?", screen);
        }

        [Fact]
        public void OngoingRoundShowsTotalsRemindsAndFinishesOnlyWhenConfirmed()
        {
            using var session = new Session();
            // Four raters, two of whom answered: the Manager and the second Colleague. The totals
            // follow: 2 of 4 in all, Managers 1 / 1, Colleagues 1 / 2 at 50%, the Contacts rater
            // counted under Customers, and 0 / 0 with no subordinate.
            var round = SeedRound(session.Store, 2, (RaterType.Manager, true), (RaterType.Colleague, false),
                (RaterType.Colleague, true), (RaterType.Contacts, false));
            session.LogIn();

            var screen = Flat(session.Tap("Ongoing"));
            Assert.Contains("Total responses 2 / 4", screen);
            Assert.Contains("Customers 0 / 1", screen);
            Assert.Contains("Managers 1 / 1 progress 100%", screen);
            Assert.Contains("Colleagues 1 / 2 progress 50%", screen);
            Assert.Contains("Subordinates 0 / 0", screen);

            Assert.Contains("Reminder sent", session.Tap("Send reminders"));
            // Reminders go only to the unanswered raters, the second and fourth, whose addresses
            // SeedRound builds from their positions.
            var reminded = session.Store.Outbox.Where(m => m.Subject.StartsWith("Reminder")).Select(m => m.To);
            Assert.Equal(new[] { "rater2@example.com", "rater4@example.com" }, reminded.OrderBy(x => x));

            // The toast closes itself after two seconds, not the dialog opened above it meanwhile.
            Assert.Contains("Are you sure you want to end this round now?", session.Tap("Finish round"));
            // Waiting 2500 ms passes the toast's two seconds while the confirmation dialog stays
            // open.
            screen = session.Run("wait 2500");
            Assert.Contains("Are you sure you want to end this round now?", screen);
            Assert.DoesNotContain("Reminder sent", screen);
            // No leaves the round open; round is the store's own object, so its FinishedDate shows
            // what the app did.
            Assert.Contains("==== OnGoingRoundPage ====", session.Tap("No"));
            Assert.Null(round.FinishedDate);
            // Going back and tapping Ongoing again reopens the page for the second try.
            Assert.Contains("==== DashboardPage ====", session.Run("back"));
            session.Tap("Ongoing");

            session.Tap("Finish round");
            // Yes finishes the round and returns to the dashboard, whose card then shows Finished
            // with the end date.
            screen = session.Tap("Yes");
            Assert.Contains("==== DashboardPage ====", screen);
            Assert.NotNull(round.FinishedDate);
            Assert.Contains($"Teamwork Finished {round.EndDate:yyyy-MM-dd}", Flat(screen));
        }

        [Fact]
        public void ResultsOfAFinishedRoundShowChartsAveragesHighLowAndComments()
        {
            using var session = new Session();
            session.LogIn();

            // Nothing is seeded: this is the finished Leadership 360 round of the seed data.
            var screen = Flat(session.Tap("Finished"));
            Assert.Contains("==== ResultPage ==== (#FFFFFF) Leadership 360 Results Results \\uf7a5 High/Low \\uf7a5 Open text comments", screen);
            // The chart path is matched by pattern, since its name varies; the rater tabs come
            // before the numbered categories.
            Assert.Matches(@"Managers Subordinates Colleagues Contacts image screen/\w+\.png 1 Communication \\uf078 2 Decision making \\uf078 3 Coaching", screen);
            // Each rater tab is tapped and the chart path taken from its screen; four distinct
            // non-empty paths show that each tab drew its own chart.
            var charts = new[] { "Subordinates", "Colleagues", "Contacts", "Managers" }
                .Select(raterType => Regex.Match(session.Tap(raterType), @"image (screen/\w+\.png)").Groups[1].Value).ToList();
            Assert.Equal(4, charts.Where(c => c.Length > 0).Distinct().Count());

            screen = Flat(session.Tap("Communication"));
            // One row per statement, with a column per rater type and Me for the participant's own
            // rating.
            Assert.Contains("Man Sub Col Cont Me Listens actively to others 4 6 5 5 4 Gives clear instructions 3 2 4 5 4", screen);

            screen = Flat(session.Tap("High/Low"));
            // The three highest and three lowest statements with two decimals, each list starting
            // from its extreme.
            Assert.Contains("Highest 1 Supports the growth of others 5.50 2 Listens actively to others 4.80 3 Gives useful feedback 4.75 " +
                "Lowest 1 Makes timely decisions 2.60 2 Gives clear instructions 3.60 3 Explains the reasons behind decisions 3.75", screen);

            session.Tap("Open text comments");
            // Opening a question lists each answer under its rater type, with Self for the
            // participant.
            screen = Flat(session.Tap("What could this person improve?"));
            Assert.Contains("\\uf00d What could this person improve? Manager Delegate more Subordinate Tydligare prioriteringar " +
                "Contacts Visit us more often Self Decide faster", screen);
            // The close glyph hides the answers and goes back to the question list.
            screen = session.Tap("\\uf00d");
            Assert.DoesNotContain("Delegate more", screen);
            Assert.Contains("What should this person keep doing?", screen);
        }

        [Fact]
        public void DashboardWithoutQuestionnairesSaysSo()
        {
            using var session = new Session();
            session.Tap("Commercial");
            // This team code belongs to an organisation without questionnaires, so the user who
            // signs in through it sees an empty dashboard.
            session.Type("Enter code", "TINY2026");
            session.Tap("\\uf061");

            session.Type("Username", "olle@tiny.example");
            session.Type("Password", "Olle123!");
            var screen = session.Tap("Log in");

            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Contains("There are no questionnaires available", screen);
        }

        [Fact]
        public void OngoingRoundOffersResultsOnlyOnceTheParticipantHasRatedThemself()
        {
            using var session = new Session();
            // The participant's own rating is not yet done.
            var round = SeedRound(session.Store, 2, (RaterType.Self, false));
            session.LogIn();

            var screen = session.Tap("Ongoing");
            Assert.Contains("Rate yourself", screen);
            Assert.DoesNotContain("Results overview", screen);

            // The self rating is completed in the store under Gate, as if it had been answered
            // elsewhere.
            lock (session.Store.Gate)
                session.Store.Raters.Single(r => r.QuestionnaireRoundID == round.QuestionnaireRoundID).CompletedDate = DateTime.Now;
            // Going back and opening Ongoing again makes the page read the change.
            session.Run("back");
            screen = session.Tap("Ongoing");
            Assert.DoesNotContain("Rate yourself", screen);

            screen = Flat(session.Tap("Results overview"));
            Assert.Contains("==== ResultPage ==== (#FFFFFF) Teamwork Results", screen);
            // These are questionnaire 2's categories.
            Assert.Contains("1 Collaboration \\uf078 2 Reliability", screen);
        }

        [Fact]
        public void RefusalsOfTheServerAreShownAndChangeNothing()
        {
            using var session = new Session();
            session.LogIn();

            // A round of the same questionnaire started elsewhere meanwhile: the server refuses a second.
            session.Tap("Start new round");
            // The competing round for questionnaire 1 is added after the start page has opened, so
            // the server's check is the one that refuses.
            SeedRound(session.Store, 1, (RaterType.Colleague, false));
            var screen = session.Tap("Start Questionnaire");
            Assert.Contains("Start round failed", screen);
            Assert.Contains("There is already an ongoing round of this questionnaire", screen);
            // The refusal keeps the start page open, and the store holds only the seeded
            // unfinished round.
            Assert.Contains("==== StartQuestionnairePage ====", screen);
            Assert.Single(session.Store.Rounds, r => r.FinishedDate == null);

            // That round finished elsewhere meanwhile: no reminders go out.
            session.Run("back");
            // After going back twice, Ongoing opens the round seeded above.
            session.Run("back");
            session.Tap("Ongoing");
            lock (session.Store.Gate)
                session.Store.Rounds.Single(r => r.FinishedDate == null).FinishedDate = DateTime.Now;
            screen = session.Tap("Send reminders");
            Assert.Contains("Send reminder failed", screen);
            Assert.DoesNotContain("Reminder sent", screen);
            Assert.DoesNotContain(session.Store.Outbox, m => m.Subject.StartsWith("Reminder"));
        }

        [Fact]
        public void RequestsRefusedOnceTheSessionEndedElsewhereSaySoAndChangeNothing()
        {
            using var session = new Session();
            // The self rating is done, so the page offers Results overview.
            var round = SeedRound(session.Store, 2, (RaterType.Self, true));
            session.LogIn();

            session.Tap("Ongoing");
            // Every token is revoked after the page opened, so the next requests fail with 401.
            EndSessions(session.Store);
            session.Tap("Finish round");
            var screen = session.Tap("Yes");
            // The page stays open, shows the failure with its status text, and the round stays
            // unfinished.
            Assert.Contains("==== OnGoingRoundPage ====", screen);
            Assert.Contains("Failed", screen);
            Assert.Contains("401 Unauthorized", screen);
            Assert.Null(round.FinishedDate);

            session.Tap("OK");
            screen = session.Tap("Results overview");
            // The results request is refused as well; the page says there are no results and
            // leaves no (busy) mark behind.
            Assert.Contains("There are no results available for this round", screen);
            Assert.DoesNotContain("(busy)", screen);

            session.Tap("OK");
            // A fresh login gets a new token, which EndSessions also revokes, so even opening
            // Ongoing fails.
            session.Menu("Log out");
            session.LogIn();
            EndSessions(session.Store);
            Assert.Contains("401 Unauthorized", session.Tap("Ongoing"));
        }

        private static void EndSessions(Store store)
        {
            // Marks each token in the store revoked, under the Gate.
            lock (store.Gate)
                store.Tokens.ForEach(t => t.Revoked = true);
        }

        /// <summary>An ongoing round of anna's, ten days in and four to go, with raters (type, answered).</summary>
        private static Round SeedRound(Store store, int questionnaireId, params (RaterType Type, bool Done)[] raters)
        {
            // SeedRound writes under Gate, like every store change in these tests.
            lock (store.Gate)
            {
                var now = DateTime.Now;
                // StartDate lies ten days and an hour back and LastSubmissionDate four days and an
                // hour ahead; Description is the questionnaire's name through Name.In(1).
                var round = new Round
                {
                    QuestionnaireRoundID = store.NextId(store.Rounds, r => r.QuestionnaireRoundID), QuestionnaireID = questionnaireId,
                    ParticipantID = 1, OrganisationID = 1, StartDate = now.AddDays(-10).AddHours(-1), LastSubmissionDate = now.AddDays(4).AddHours(1),
                    Description = store.Questionnaire(questionnaireId).Name.In(1)
                };
                store.Rounds.Add(round);
                for (var i = 0; i < raters.Length; i++)
                    store.Raters.Add(new Rater
                    {
                        RaterID = store.NextId(store.Raters, r => r.RaterID), QuestionnaireRoundID = round.QuestionnaireRoundID, ParticipantID = 1,
                        RaterTypeID = (int)raters[i].Type, FirstName = "Rater" + (i + 1), Email = $"rater{i + 1}@example.com", LanguageID = 1,
                        InvitationDate = round.StartDate, CompletedDate = raters[i].Done ? now : null
                    });
                // The returned object is the one in Store.Rounds, so tests can read its
                // FinishedDate after the app acts.
                return round;
            }
        }

        /// <summary>The screen on one line, without the numbers of touchable lines.</summary>
        private static string Flat(string screen) =>
            Regex.Replace(Regex.Replace(screen, @"\[\d+\] (tap: |item\b)?", ""), @"\s+", " ");

        /// <summary>The numbers of the start-round page's two date pickers: start, last submission.</summary>
        private static (int Start, int Last) DatePickers(string screen)
        {
            // Takes the numbers of lines beginning with "[n] date ", in screen order.
            var numbers = Regex.Matches(screen, @"\[(\d+)\] date ").Select(m => int.Parse(m.Groups[1].Value)).ToList();
            // The start page must show exactly two pickers; the first is taken to be the start
            // date.
            Assert.Equal(2, numbers.Count);
            return (numbers[0], numbers[1]);
        }
    }
}
