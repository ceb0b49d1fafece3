// Stand-in for the app's backend server: every route that ApiService calls, checked the way
// ServiceBase.AddHeaders signs them, answering APIResponseDto JSON {"Result", "Error"}; plus
// LinkedIn's /v2/me/ and /v2/emailAddress/ for the tokens it issued.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrameMex.Backend;

/// <summary>How a route is signed: PreAuth = hash(route + key); PreAuthParticipant = hash(route +
/// email + key); User = the participant's AuthTokenHashed for a live token and the Email header.</summary>
public enum Auth { PreAuth, PreAuthParticipant, User }

/// <summary>A handled failure: the reply is 200 with Result = the route's failure value and Error set.</summary>
public class ApiError(string message, bool isPublic = true) : Exception(message)
{
    public bool IsPublic { get; } = isPublic;
}

public class Call
{
    public HttpContext Http { get; init; }
    public string BodyText { get; init; }
    public Participant User { get; set; }
    public Token Token { get; set; }
    public string Q(string key) => Http.Request.Query[key].FirstOrDefault();
    public int I(string key) => int.TryParse(Q(key), out var v) ? v : throw new ApiError($"'{key}' must be a number", false);
    public int RouteId => int.Parse((string)Http.Request.RouteValues["id"]);
    public T Body<T>() => JsonConvert.DeserializeObject<T>(BodyText ?? "") ?? throw new ApiError("A request body is required", false);
}

public class LogInBody { public string Email; public string Password; public int OrganizationID; }
public class PurchaseBody { public int ParticipantID; public int QuestionnaireID; }
public class EmailBody { public string Email; }
public class AnswerBody { public int RaterID, StatementOptionID, StatementID, OptionTypeID, CatergoryTypeId; public string OpenTextAnswer; }

public static class Api
{
    public static void Map(WebApplication app, Store s)
    {
        void Get(string route, Auth auth, Func<Call, object> h, object fail = null) => Add(app, s, "GET", route, auth, h, fail);
        void Post(string route, Auth auth, Func<Call, object> h, object fail = null) => Add(app, s, "POST", route, auth, h, fail);
        Questionnaire Q(int id) => s.Questionnaire(id) ?? throw new ApiError("Unknown questionnaire");
        Participant Own(Call c, int participantId) =>
            participantId == c.User.ParticipantID ? c.User : throw new ApiError("This belongs to another participant");
        Round OwnRound(Call c, int roundId) =>
            s.Round(roundId) is { } r && r.ParticipantID == c.User.ParticipantID ? r : throw new ApiError("Unknown round");
        Team TeamOf(Call c, string key) =>
            Guid.TryParse(c.Q(key), out var g) && s.Team(g) is { } t ? t : throw new ApiError("Unknown team");

        // ---- branding ----
        Get("api/branding/defaultcolortheme", Auth.PreAuth, c =>
            s.DefaultThemes[bool.TryParse(c.Q("isPrivate"), out var p) && p ? "Private" : "Corporate"]);
        Get("api/branding/findteamfromaccess", Auth.PreAuth, c =>
            s.Organisations.SelectMany(o => o.Teams).FirstOrDefault(t =>
                string.Equals(t.AccessCode, c.Q("accesscode")?.Trim(), StringComparison.OrdinalIgnoreCase))?.TeamId
            ?? throw new ApiError("Incorrect access code"));
        Get("api/branding/colortheme", Auth.PreAuth, c => new { JsonData = TeamOf(c, "teamid").Theme.ToString(Formatting.None) });
        Get("api/branding/logo", Auth.PreAuth, c =>
            Guid.TryParse(c.Q("teamid"), out var g) && s.Team(g) is { } t ? Results.Bytes(t.Logo, "image/png") : Results.NotFound());
        Get("api/branding/organization", Auth.PreAuth, c =>
        {
            if (!Guid.TryParse(c.Q("teamId"), out var g)) throw new ApiError("Unknown team");
            var team = g == Guid.Empty ? null : s.Team(g) ?? throw new ApiError("Unknown team");
            var o = team == null ? s.DefaultOrganisation : s.OrganisationOf(team);
            return new
            {
                o.Name, team?.TeamName, TeamId = team?.TeamId ?? Guid.Empty, o.ExternalId, o.LanguageId, o.MaxNumberOfParticipants,
                o.CurrentNumberOfParticipants, o.DaysToClose, o.Links
            };
        });

        // ---- translations ----
        Get("api/translations/all", Auth.PreAuth, c => s.Translations.Where(t => t.LanguageId == c.I("languageId")).ToList());
        Post("api/translations/create", Auth.PreAuth, c =>
        {
            var t = c.Body<TranslationRow>();
            if (string.IsNullOrEmpty(t.Key)) throw new ApiError("A key is required", false);
            foreach (var lang in s.Languages.Where(l => !s.Translations.Any(x => x.LanguageId == l.Id && x.Key == t.Key)))
                s.Translations.Add(new TranslationRow { LanguageId = lang.Id, Key = t.Key, Translation = t.Translation ?? t.Key, Location = t.Location });
            return true;
        }, false);

        // ---- participants ----
        Post("api/participant/login", Auth.PreAuth, c =>
        {
            var b = c.Body<LogInBody>();
            var p = s.ParticipantByEmail(b.Email);
            if (p?.Password == null || p.Password != b.Password || (b.OrganizationID > 0 && b.OrganizationID != p.OrganisationID))
                throw new ApiError("Incorrect username or password");
            return p.Reply(token: s.Issue(p).Value);
        });
        Post("api/participant/add", Auth.PreAuth, c =>
        {
            var b = c.Body<Participant>();
            if (!ValidEmail(b.Email)) throw new ApiError("Mail address is incorrect");
            if (string.IsNullOrEmpty(b.Password)) throw new ApiError("A password is required");
            if (string.IsNullOrWhiteSpace(b.FirstName) || string.IsNullOrWhiteSpace(b.LastName)) throw new ApiError("Name required");
            if (s.ParticipantByEmail(b.Email) != null) throw new ApiError("An account with this mail address already exists");
            var p = NewAccount(s, b);
            p.Password = b.Password;
            return p.Reply(withPassword: true);
        });
        Post("api/participant/addorupdate", Auth.PreAuthParticipant, c =>
        {
            var b = c.Body<Participant>();
            var member = s.LinkedInMembers.FirstOrDefault(m => m.Token == b.AccessTokenLinkedIn);
            if (member == null || !string.Equals(member.Email, b.Email, StringComparison.OrdinalIgnoreCase)
                || b.Email != (string)c.Http.Request.Headers["Email"])
                throw new ApiError("The LinkedIn sign-in could not be verified");
            var p = s.ParticipantByEmail(b.Email) ?? NewAccount(s, b);
            p.FirstName = string.IsNullOrWhiteSpace(b.FirstName) ? p.FirstName : b.FirstName.Trim();
            p.LastName = string.IsNullOrWhiteSpace(b.LastName) ? p.LastName : b.LastName.Trim();
            p.AccessTokenLinkedIn = b.AccessTokenLinkedIn;
            return p.Reply(token: s.Issue(p).Value);
        });
        Get("api/participant/isauthenticated", Auth.PreAuth, c => s.LiveToken(s.ParticipantByEmail(c.Q("email")), c.Q("token")) != null, false);
        Get("api/participant/getparticipantbyid", Auth.PreAuth, c =>
            (s.Participant(c.I("participantID")) ?? throw new ApiError("Unknown participant")).Reply());
        Get("api/participant/getlogout", Auth.User, c => c.Token.Revoked = true, false);
        Post("api/participant/update", Auth.User, c =>
        {
            var b = c.Body<Participant>();
            var p = b.ParticipantID == 0 ? c.User : Own(c, b.ParticipantID);
            if (!string.IsNullOrWhiteSpace(b.Email) && !string.Equals(b.Email.Trim(), p.Email, StringComparison.OrdinalIgnoreCase))
            {
                if (!ValidEmail(b.Email)) throw new ApiError("Mail address is incorrect");
                if (s.ParticipantByEmail(b.Email) != null) throw new ApiError("An account with this mail address already exists");
                p.Email = b.Email.Trim();
            }
            if (b.LanguageID > 0 && !s.Languages.Any(l => l.Id == b.LanguageID)) throw new ApiError("Unknown language");
            if (b.LanguageID > 0) p.LanguageID = b.LanguageID;
            if (!string.IsNullOrWhiteSpace(b.FirstName)) p.FirstName = b.FirstName.Trim();
            if (!string.IsNullOrWhiteSpace(b.LastName)) p.LastName = b.LastName.Trim();
            if (!string.IsNullOrEmpty(b.Password)) p.Password = b.Password;
            (p.GenderID, p.AgeID, p.IndustryID, p.CountryID) = (b.GenderID, b.AgeID, b.IndustryID, b.CountryID);
            return p.Reply(token: c.Token.Value);
        });
        Get("api/participant/editprofileselectitems", Auth.User, c =>
        {
            var lang = c.I("languageID");
            List<object> L(List<Choice> list) => list.Select(x => (object)new { x.Id, Name = x.Name.In(lang) }).ToList();
            return new { Languages = L(s.Languages), Genders = L(s.Genders), Ages = L(s.Ages), Industries = L(s.Industries), Countries = L(s.Countries) };
        });
        Post("api/email/sendforgottenpassword", Auth.PreAuth, c =>
        {
            var p = s.ParticipantByEmail(c.Body<EmailBody>().Email) ?? throw new ApiError("No account uses this mail address");
            var token = Guid.NewGuid().ToString("N");
            s.ResetTokens[token] = p.ParticipantID;
            s.Send(p.Email, "Reset your password", $"Hello {p.FirstName},\nsomeone asked to reset the password of your account." +
                $"\nChoose a new password here: https://app.example/resetpassword?token={token}\nIf it was not you, ignore this mail.");
            return true;
        }, false);

        // ---- questionnaires and rounds ----
        Get("api/questionnaire/getquestionnaires", Auth.User, c =>
        {
            var p = Own(c, c.I("participantID"));
            var lang = p.LanguageID > 0 ? p.LanguageID : 1;
            return new
            {
                Questionnaires = s.Questionnaires.Where(q => q.OrganisationIds.Count == 0 || q.OrganisationIds.Contains(p.OrganisationID)).Select(q => new
                {
                    q.QuestionnaireID, QuestionnaireName = q.Name.In(lang), QuestionnaireDescription = q.Description?.In(lang), Active = true,
                    q.IsCommon, IsPurchased = s.HasBought(p.ParticipantID, q), q.IconFont,
                    QuestionnaireRoundData = s.Rounds.Where(r => r.ParticipantID == p.ParticipantID && r.QuestionnaireID == q.QuestionnaireID)
                        .OrderByDescending(r => r.StartDate).Select(r => new { r.QuestionnaireRoundID, r.StartDate, r.EndDate }).ToList()
                }).ToList()
            };
        });
        Get("api/questionnaire/getquestionnairecategorywithstatements", Auth.User, c =>
        {
            var lang = c.I("languageID");
            return Q(c.I("questionnaireID")).Categories.SelectMany(cat => cat.Statements.Select(st =>
                new { CategoryName = cat.Name.In(lang), StatementName = st.Text.In(lang) })).ToList();
        });
        Post("api/questionnairepayment/add", Auth.User, c =>
        {
            var b = c.Body<PurchaseBody>();
            s.Purchases.Add((Own(c, b.ParticipantID).ParticipantID, Q(b.QuestionnaireID).QuestionnaireID));
            return true;
        }, false);
        Post("api/questionnaire/addquestionnaireround", Auth.User, c =>
        {
            var p = Own(c, c.I("participantID"));
            var b = c.Body<Round>();
            var q = Q(b.QuestionnaireID);
            if (!s.HasBought(p.ParticipantID, q)) throw new ApiError("This questionnaire has not been purchased");
            if (s.Rounds.Any(r => r.ParticipantID == p.ParticipantID && r.QuestionnaireID == q.QuestionnaireID && r.Ongoing))
                throw new ApiError("There is already an ongoing round of this questionnaire");
            var start = b.StartDate == default ? DateTime.Now : b.StartDate;
            if (b.LastSubmissionDate.Date < start.Date) throw new ApiError("The start date must be before the last submission date");
            var round = new Round
            {
                QuestionnaireRoundID = s.NextId(s.Rounds, r => r.QuestionnaireRoundID), QuestionnaireID = q.QuestionnaireID,
                ParticipantID = p.ParticipantID, OrganisationID = p.OrganisationID, StartDate = start, LastSubmissionDate = b.LastSubmissionDate,
                Description = b.Description ?? q.Name.In(c.I("languageID")), QuestionnaireRoundInstruction = b.QuestionnaireRoundInstruction
            };
            s.Rounds.Add(round);
            return round;
        });
        Post("api/questionnaire/finishround/{id:int}", Auth.User, c =>
        {
            OwnRound(c, c.RouteId).FinishedDate ??= DateTime.Now;
            return true;
        }, false);
        Get("api/participantquestionnaireround/getratersummaryround", Auth.User, c =>
        {
            Own(c, c.I("participantID"));
            var r = OwnRound(c, c.I("questionnaireRoundID"));
            var all = s.Raters.Where(x => x.QuestionnaireRoundID == r.QuestionnaireRoundID).ToList();
            var others = all.Where(x => x.RaterTypeID != (int)RaterType.Self).ToList();
            int N(RaterType t) => others.Count(x => x.RaterTypeID == (int)t);
            int Done(RaterType t) => others.Count(x => x.RaterTypeID == (int)t && x.CompletedDate != null);
            return new
            {
                r.StartDate, r.LastSubmissionDate, QuestionnaireName = s.Questionnaire(r.QuestionnaireID).Name.In(c.User.LanguageID),
                QuestionnaireId = r.QuestionnaireID, QuestionnaireRoundId = r.QuestionnaireRoundID, Raters = others,
                HasSelfRated = all.Any(x => x.RaterTypeID == (int)RaterType.Self && x.CompletedDate != null),
                NumberOfRaters = others.Count, NumberOfCompleted = others.Count(x => x.CompletedDate != null),
                NumberOfCustomers = N(RaterType.Contacts), NumberOfCompletedCustomers = Done(RaterType.Contacts),
                NumberOfManagers = N(RaterType.Manager), NumberOfCompletedManagers = Done(RaterType.Manager),
                NumberOfColleagues = N(RaterType.Colleague), NumberOfCompletedColleagues = Done(RaterType.Colleague),
                NumberOfSubordinates = N(RaterType.Subordinate), NumberOfCompletedSubordinates = Done(RaterType.Subordinate)
            };
        });
        Get("api/questionnaire/getquestionnaireroundresults", Auth.User, c =>
            RoundResults(s, OwnRound(c, c.I("questionnaireRoundID")), c.I("languageID")));

        // ---- raters, reminders and answers ----
        Post("api/rater/add", Auth.User, c =>
        {
            var b = c.Body<Rater>();
            var r = OwnRound(c, b.QuestionnaireRoundID);
            if (r.FinishedDate != null) throw new ApiError("The round is finished");
            CheckRater(b);
            var rater = new Rater
            {
                RaterID = s.NextId(s.Raters, x => x.RaterID), QuestionnaireRoundID = r.QuestionnaireRoundID, ParticipantID = r.ParticipantID,
                RaterTypeID = b.RaterTypeID, FirstName = b.FirstName?.Trim(), LastName = b.LastName?.Trim(), Email = b.Email?.Trim(),
                LanguageID = b.LanguageID > 0 ? b.LanguageID : 1
            };
            s.Raters.Add(rater);
            if (rater.RaterTypeID != (int)RaterType.Self) { rater.InvitationDate = DateTime.Now; s.Invite(rater); }
            return rater.RaterID;
        }, 0);
        Post("api/rater/update/{id:int}", Auth.User, c =>
        {
            var rater = s.Rater(c.RouteId) ?? throw new ApiError("Unknown rater");
            OwnRound(c, rater.QuestionnaireRoundID);
            var b = c.Body<Rater>();
            if (b.RaterTypeID == 0) b.RaterTypeID = rater.RaterTypeID;
            CheckRater(b);
            var newMail = !string.Equals(rater.Email, b.Email?.Trim(), StringComparison.OrdinalIgnoreCase);
            rater.FirstName = b.FirstName?.Trim() ?? rater.FirstName;
            rater.LastName = b.LastName?.Trim() ?? rater.LastName;
            rater.Email = b.Email?.Trim() ?? rater.Email;
            rater.LanguageID = b.LanguageID > 0 ? b.LanguageID : rater.LanguageID;
            rater.RaterTypeID = b.RaterTypeID;
            if (newMail && rater.RaterTypeID != (int)RaterType.Self && rater.CompletedDate == null)
            {
                rater.InvitationDate = DateTime.Now;
                s.Invite(rater);
            }
            return rater.RaterID;
        }, 0);
        Get("api/rater/get", Auth.PreAuth, c => s.Rater(c.I("id")) ?? throw new ApiError("Unknown rater"));
        Get("api/rater/getcanrate", Auth.PreAuth, c =>
            s.Rater(c.I("raterID")) is { } r && r.QuestionnaireRoundID == c.I("questionnaireRoundID") && r.CompletedDate == null
            && s.Round(r.QuestionnaireRoundID).FinishedDate == null, false);
        Post("api/email/sendremindraters", Auth.User, c =>
        {
            var r = OwnRound(c, c.I("questionnaireRoundID"));
            if (r.FinishedDate != null) throw new ApiError("The round is finished");
            foreach (var rater in s.Raters.Where(x => x.QuestionnaireRoundID == r.QuestionnaireRoundID && x.RaterTypeID != (int)RaterType.Self && x.CompletedDate == null))
            {
                rater.ReminderDate = DateTime.Now;
                s.Invite(rater, reminder: true);
            }
            return true;
        }, false);
        Get("api/questionnaireroundforrater/get", Auth.PreAuth, c =>
        {
            var q = Q(c.I("questionnaireID"));
            var lang = c.I("languageID");
            return new
            {
                QuestionnaireName = q.Name.In(lang),
                Categories = q.Categories.Select(cat => new
                {
                    CategoryTitle = cat.Name.In(lang), Statements = cat.Statements.ToDictionary(st => st.Id, st => st.Text.In(lang)),
                    AnswerOptions = new Dictionary<int, List<string>>(), cat.CategoryTypeId
                }).ToList()
            };
        });
        Post("api/statement/post", Auth.PreAuth, c =>
        {
            var answers = c.Body<List<AnswerBody>>();
            if (answers.Count == 0) throw new ApiError("No answers were sent");
            if (answers.Select(a => a.RaterID).Distinct().Count() != 1) throw new ApiError("The answers must come from one rater");
            var rater = s.Rater(answers[0].RaterID) ?? throw new ApiError("Unknown rater");
            if (rater.CompletedDate != null) throw new ApiError("These answers have already been sent");
            var round = s.Round(rater.QuestionnaireRoundID);
            if (round.FinishedDate != null) throw new ApiError("The round is finished");
            var q = s.Questionnaire(round.QuestionnaireID);
            var stored = answers.Select(a =>
            {
                var open = (q.CategoryOf(a.StatementID) ?? throw new ApiError($"Statement {a.StatementID} is not in this questionnaire")).CategoryTypeId == 2;
                if (!open && (a.StatementOptionID < 7 || a.StatementOptionID > 13)) throw new ApiError($"Option {a.StatementOptionID} is not a score");
                return new Answer { RaterID = rater.RaterID, StatementID = a.StatementID, StatementOptionID = open ? 0 : a.StatementOptionID, OpenTextAnswer = open ? a.OpenTextAnswer : null };
            }).ToList();
            s.Answers.AddRange(stored);
            rater.CompletedDate = DateTime.Now;
            return true;
        }, false);

        // ---- LinkedIn (plain JSON) ----
        IResult LinkedIn(HttpContext http, Func<LinkedInMember, object> reply)
        {
            string token = http.Request.Query["oauth2_access_token"], header = http.Request.Headers.Authorization;
            if (string.IsNullOrEmpty(token) && header?.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) == true) token = header[7..].Trim();
            lock (s.Gate)
            {
                var m = s.LinkedInMembers.FirstOrDefault(x => x.Token == token);
                // An unknown token gets a bare 401 with no body here; LinkedIn itself sends a JSON
                // error object with its 401.
                return m == null ? Results.StatusCode(401) : Results.Content(JsonConvert.SerializeObject(reply(m)), "application/json");
            }
        }
        app.MapGet("/v2/me", (HttpContext http) => LinkedIn(http, m => new { id = m.Id, localizedFirstName = m.FirstName, localizedLastName = m.LastName }));
        // This returns the address under handle~ whatever the query holds; LinkedIn resolves the
        // handle~ decoration only when the request asks for it with a projection.
        app.MapGet("/v2/emailAddress", (HttpContext http) => LinkedIn(http, m => new JObject
        {
            ["elements"] = new JArray(new JObject { ["handle"] = "urn:li:emailAddress:1", ["handle~"] = new JObject { ["emailAddress"] = m.Email } })
        }));
    }

    private static void Add(WebApplication app, Store s, string verb, string route, Auth auth, Func<Call, object> handler, object fail)
    {
        app.MapMethods("/" + route, new[] { verb }, async (HttpContext http) =>
        {
            var body = verb == "POST" ? await new StreamReader(http.Request.Body, Encoding.UTF8).ReadToEndAsync() : null;
            lock (s.Gate)
            {
                var call = new Call { Http = http, BodyText = body };
                if (!Authorize(s, call, auth)) return Results.StatusCode(401);
                object result, error = null;
                try { result = handler(call); }
                catch (ApiError e) { result = fail; error = new { ErrorMessage = e.Message, e.IsPublic }; }
                catch (JsonException e) { result = fail; error = new { ErrorMessage = "Malformed request: " + e.Message, IsPublic = false }; }
                s.Save();
                return result as IResult ?? Results.Content(JsonConvert.SerializeObject(new { Result = result, Error = error }), "application/json", Encoding.UTF8);
            }
        });
    }

    /// <summary>Checks the AuthHeader the way ServiceBase.AddHeaders builds it for this route's kind.</summary>
    private static bool Authorize(Store s, Call c, Auth auth)
    {
        string header = c.Http.Request.Headers["AuthHeader"], email = c.Http.Request.Headers["Email"];
        if (string.IsNullOrEmpty(header)) return false;
        var path = c.Http.Request.Path.Value.TrimStart('/');
        bool Signed(string extra) => header == Store.Hash(path + extra + s.ApiKey) || header == Store.Hash(path.TrimEnd('/') + extra + s.ApiKey);
        switch (auth)
        {
            case Auth.PreAuth: return Signed("");
            case Auth.PreAuthParticipant: return !string.IsNullOrEmpty(email) && Signed(email);
            default:
                c.User = s.ParticipantByEmail(email);
                c.Token = c.User == null ? null : s.Tokens.FirstOrDefault(t => t.ParticipantID == c.User.ParticipantID && t.Live && s.AuthHash(t.Value, email) == header);
                return c.Token != null;
        }
    }

    private static bool ValidEmail(string email) =>
        !string.IsNullOrWhiteSpace(email) && System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    private static void CheckRater(Rater b)
    {
        if (b.RaterTypeID < 1 || b.RaterTypeID > 5) throw new ApiError("Unknown rater type");
        if (b.RaterTypeID != (int)RaterType.Self && !ValidEmail(b.Email)) throw new ApiError("Mail address is incorrect");
    }

    /// <summary>A new account in the body's organisation (the default one when none is given), taking a seat.</summary>
    private static Participant NewAccount(Store s, Participant b)
    {
        var org = b.OrganisationID <= 0 ? s.DefaultOrganisation : s.Organisation(b.OrganisationID) ?? throw new ApiError("Unknown organisation");
        if (org.CurrentNumberOfParticipants >= org.MaxNumberOfParticipants) throw new ApiError("Maximum reached");
        Guid? team = b.TeamId is { } g && org.Teams.Any(t => t.TeamId == g) ? g : org.Teams.Count == 1 ? org.Teams[0].TeamId : null;
        var p = new Participant
        {
            ParticipantID = s.NextId(s.Participants, x => x.ParticipantID), Email = b.Email.Trim(), FirstName = b.FirstName?.Trim(),
            LastName = b.LastName?.Trim(), LanguageID = b.LanguageID > 0 ? b.LanguageID : org.LanguageId ?? 1, OrganisationID = org.ExternalId, TeamId = team
        };
        s.Participants.Add(p);
        org.CurrentNumberOfParticipants++;
        return p;
    }

    /// <summary>The round's results computed from its answers: options 7..12 score 1..6, 13 (N/A) left out.</summary>
    private static object RoundResults(Store s, Round round, int lang)
    {
        var q = s.Questionnaire(round.QuestionnaireID);
        var raters = s.Raters.Where(r => r.QuestionnaireRoundID == round.QuestionnaireRoundID).ToDictionary(r => r.RaterID);
        var answers = s.Answers.Where(a => raters.ContainsKey(a.RaterID)).ToList();
        var scores = answers.Where(a => a.StatementOptionID is >= 7 and <= 12)
            .Select(a => (Type: raters[a.RaterID].RaterTypeID, a.StatementID, Score: a.StatementOptionID - 6)).ToList();
        static double Avg(IEnumerable<int> v) => v.Any() ? Math.Round(v.Average(), 2) : 0;
        double Of(IEnumerable<int> statements, int? type) =>
            Avg(scores.Where(x => statements.Contains(x.StatementID) && (type == null || x.Type == type)).Select(x => x.Score));

        var scored = q.Categories.Where(c => c.CategoryTypeId == 1).ToList();
        var categories = new Dictionary<string, List<object>>();
        foreach (var cat in scored)
            categories.TryAdd(cat.Name.In(lang), cat.Statements.Select(st => (object)new
            {
                StatementName = st.Text.In(lang), ManagerAverage = Of([st.Id], 4), ColleagueAverage = Of([st.Id], 1),
                CustomerAverage = Of([st.Id], 5), SubordinateAverage = Of([st.Id], 2), SelfAverage = Of([st.Id], 3)
            }).ToList());
        var overall = scored.SelectMany(c => c.Statements).Where(st => scores.Any(x => x.StatementID == st.Id))
            .Select(st => (Name: st.Text.In(lang), Average: Of([st.Id], null))).ToList();
        Dictionary<string, double> Pick(IEnumerable<(string Name, double Average)> list)
        {
            var d = new Dictionary<string, double>();
            foreach (var x in list.Take(3)) d.TryAdd(x.Name, x.Average);
            return d;
        }

        var owner = s.Participant(round.ParticipantID);
        var theme = (owner.TeamId is { } g ? s.Team(g)?.Theme : null) ?? s.DefaultThemes[owner.TeamId == null ? "Private" : "Corporate"];
        var colors = Enumerable.Range(1, 8).Select(i => (string)theme["RateCategoryColor" + i]).Where(x => x != null).DefaultIfEmpty("#1E6091").ToList();
        var others = raters.Values.Where(r => r.RaterTypeID != (int)RaterType.Self).ToList();
        int Done(RaterType t) => others.Count(r => r.RaterTypeID == (int)t && r.CompletedDate != null);
        return new
        {
            round.StartDate, round.EndDate, QuestionnaireName = q.Name.In(lang),
            NumberOfRatersCompleted = others.Count(r => r.CompletedDate != null), NumberOfRatersInvited = others.Count,
            NrOfCompletedSubordinates = Done(RaterType.Subordinate), NrOfCompletedColleagues = Done(RaterType.Colleague),
            NrOfCompletedCustomers = Done(RaterType.Contacts), NrOfCompletedManagers = Done(RaterType.Manager),
            ChartPictures = new[] { RaterType.Colleague, RaterType.Subordinate, RaterType.Manager, RaterType.Contacts }.ToDictionary(t => (int)t,
                t => Images.Bars(scored.Select(c => Of(c.Statements.Select(st => st.Id), (int)t)).ToList(), colors)),
            CategoriesAndStatementResults = categories,
            TopResults = Pick(overall.OrderByDescending(x => x.Average)),
            BottomResults = Pick(overall.OrderBy(x => x.Average)),
            OpenTextResults = q.Categories.Where(c => c.CategoryTypeId == 2).SelectMany(c => c.Statements).Select(st => new
            {
                OpenTextQuestion = st.Text.In(lang),
                RaterTypeAnswers = answers.Where(a => a.StatementID == st.Id && !string.IsNullOrWhiteSpace(a.OpenTextAnswer))
                    .Select(a => new { RaterType = ((RaterType)raters[a.RaterID].RaterTypeID).ToString(), Answer = a.OpenTextAnswer }).ToList()
            }).ToList()
        };
    }
}
