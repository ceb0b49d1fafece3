// Stand-in for the app's backend server: its data (loaded from seed.json, or from the state file it
// keeps between starts), the sign-in tokens it issues, the header hash it checks, and the outbox of
// mails it "sends".
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrameMex.Backend;

/// <summary>A text per language id (1 English, 4 Swedish); falls back to English.</summary>
public class Localized : Dictionary<int, string>
{
    public string In(int languageId) =>
        TryGetValue(languageId, out var s) || TryGetValue(1, out s) ? s : Values.FirstOrDefault();
}

public class Choice { public int Id { get; set; } public Localized Name { get; set; } }
public class Link { public string Name { get; set; } public string Url { get; set; } }

public class Team
{
    public Guid TeamId { get; set; }
    public string TeamName { get; set; }
    public string AccessCode { get; set; }
    public string LogoColor { get; set; }
    /// <summary>ColorThemeDto as JSON; a seeded partial theme is completed from the corporate default.</summary>
    public JObject Theme { get; set; }
    [JsonIgnore] public byte[] Logo { get; set; }
}

public class Organisation
{
    public int ExternalId { get; set; }
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public int? LanguageId { get; set; }
    public int MaxNumberOfParticipants { get; set; }
    public int CurrentNumberOfParticipants { get; set; }
    public int DaysToClose { get; set; }
    public List<Link> Links { get; set; } = new();
    public List<Team> Teams { get; set; } = new();
}

/// <summary>An account; also the ParticipantDto shape on the wire.</summary>
public class Participant
{
    public int ParticipantID { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public int LanguageID { get; set; }
    public int OrganisationID { get; set; }
    public Guid? TeamId { get; set; }
    public string AuthToken { get; set; }
    public string AuthTokenHashed { get; set; }
    public string AccessTokenLinkedIn { get; set; }
    public int? GenderID { get; set; }
    public int? AgeID { get; set; }
    public int? IndustryID { get; set; }
    public int? CountryID { get; set; }

    /// <summary>A copy to send: the password only when asked for, the given token.</summary>
    public Participant Reply(bool withPassword = false, string token = null)
    {
        var p = (Participant)MemberwiseClone();
        p.Password = withPassword ? Password : null;
        p.AuthToken = token;
        p.AuthTokenHashed = null;
        return p;
    }
}

public class Token
{
    public string Value { get; set; }
    public int ParticipantID { get; set; }
    public DateTime Expires { get; set; }
    public bool Revoked { get; set; }
    [JsonIgnore] public bool Live => !Revoked && Expires > DateTime.Now;
}

public class LinkedInMember
{
    public string Token { get; set; }
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
}

public class TranslationRow
{
    public int LanguageId { get; set; }
    public string Key { get; set; }
    public string Translation { get; set; }
    public string Location { get; set; }
}

public class StatementItem { public int Id { get; set; } public Localized Text { get; set; } }

public class Category
{
    public int CategoryTypeId { get; set; }   // 1 statements scored 1..6, 2 open text
    public Localized Name { get; set; }
    public List<StatementItem> Statements { get; set; } = new();
}

public class Questionnaire
{
    public int QuestionnaireID { get; set; }
    public Localized Name { get; set; }
    public Localized Description { get; set; }
    public bool IsCommon { get; set; }
    public string IconFont { get; set; }
    public List<int> OrganisationIds { get; set; } = new();
    public List<Category> Categories { get; set; } = new();
    public Category CategoryOf(int statementId) => Categories.FirstOrDefault(c => c.Statements.Any(s => s.Id == statementId));
}

/// <summary>A round; also the QuestionnaireRoundDto shape on the wire.</summary>
public class Round
{
    public int QuestionnaireRoundID { get; set; }
    public int QuestionnaireID { get; set; }
    public int ParticipantID { get; set; }
    public int OrganisationID { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime LastSubmissionDate { get; set; }
    public DateTime? FinishedDate { get; set; }
    public string Description { get; set; }
    public string QuestionnaireRoundInstruction { get; set; }
    [JsonIgnore] public DateTime EndDate => FinishedDate ?? LastSubmissionDate;
    [JsonIgnore] public bool Ongoing => FinishedDate == null && LastSubmissionDate > DateTime.Now;
    // Seed only: dates in days before the host started.
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public int? StartDaysAgo, LastSubmissionDaysAgo, FinishedDaysAgo;
}

/// <summary>A rater; also the RaterDto shape on the wire.</summary>
public class Rater
{
    public int RaterID { get; set; }
    public int QuestionnaireRoundID { get; set; }
    public int ParticipantID { get; set; }
    public int RaterTypeID { get; set; }      // 1 Colleague, 2 Subordinate, 3 Self, 4 Manager, 5 Contacts
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public int LanguageID { get; set; }
    public DateTime? InvitationDate { get; set; }
    public DateTime? ReminderDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    // Seed only: statement id -> option id (7..13) or open-text answer.
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public Dictionary<int, JToken> Answers;
}

public class Answer
{
    public int RaterID { get; set; }
    public int StatementID { get; set; }
    public int StatementOptionID { get; set; }  // 7..12 = score 1..6, 13 = N/A
    public string OpenTextAnswer { get; set; }
}

public record Mail(string To, string Subject, string Body, DateTime Date);

public enum RaterType { Colleague = 1, Subordinate, Self, Manager, Contacts }

public class Store
{
    /// <summary>Handlers run one at a time under this lock; tests touching the store mid-run should take it too.</summary>
    [JsonIgnore] public readonly object Gate = new();
    public string ApiKey { get; set; }
    public string HashSalt { get; set; }
    public int TokenDays { get; set; }
    public List<Choice> Languages { get; set; } = new();
    public List<Choice> Genders { get; set; } = new();
    public List<Choice> Ages { get; set; } = new();
    public List<Choice> Industries { get; set; } = new();
    public List<Choice> Countries { get; set; } = new();
    public Dictionary<string, JObject> DefaultThemes { get; set; } = new();
    public List<Organisation> Organisations { get; set; } = new();
    public List<Participant> Participants { get; set; } = new();
    public List<LinkedInMember> LinkedInMembers { get; set; } = new();
    public List<Questionnaire> Questionnaires { get; set; } = new();
    public List<Round> Rounds { get; set; } = new();
    public List<Rater> Raters { get; set; } = new();
    [JsonProperty("TranslationRows")] public List<TranslationRow> Translations { get; } = new();
    public List<Token> Tokens { get; } = new();
    public List<Answer> Answers { get; } = new();
    /// <summary>(ParticipantID, QuestionnaireID) pairs bought with api/questionnairepayment/add.</summary>
    public HashSet<(int ParticipantID, int QuestionnaireID)> Purchases { get; } = new();
    /// <summary>Password-reset tokens mailed by api/email/sendforgottenpassword: token -> participant id.</summary>
    public Dictionary<string, int> ResetTokens { get; } = new();
    public List<Mail> Outbox { get; } = new();
    [JsonProperty("Translations", NullValueHandling = NullValueHandling.Ignore)] private Dictionary<string, Localized> SeedTranslations { get; set; }
    /// <summary>The file the whole store is kept in between starts (null: in memory only), and what was last written.</summary>
    private string _stateFile, _saved;

    /// <summary>Loads the state file when it exists, else seed.json beside the assembly (or the copy
    /// built into it), or the given seed file; a given state file is written by Save.</summary>
    public static Store Load(string seedFile = null, string stateFile = null)
    {
        seedFile ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
        string json;
        var fromState = File.Exists(stateFile);
        if (fromState) json = File.ReadAllText(stateFile);
        else if (File.Exists(seedFile)) json = File.ReadAllText(seedFile);
        else
        {
            using var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("DrameMex.Backend.seed.json");
            json = new StreamReader(s).ReadToEnd();
        }
        var store = JsonConvert.DeserializeObject<Store>(json);
        store.Prepare(!fromState);
        store._stateFile = stateFile;
        store._saved = JsonConvert.SerializeObject(store);
        return store;
    }

    /// <summary>Writes the whole store to the state file when it changed since it was last written.</summary>
    public void Save()
    {
        if (_stateFile == null) return;
        var json = JsonConvert.SerializeObject(this);
        if (json == _saved) return;
        File.WriteAllText(_stateFile, json);
        _saved = json;
    }

    /// <summary>Logos are drawn at each start; the seed's texts and "days ago" turn into rows and dates once.</summary>
    private void Prepare(bool fromSeed)
    {
        foreach (var team in Organisations.SelectMany(o => o.Teams))
        {
            var theme = (JObject)DefaultThemes["Corporate"].DeepClone();
            if (team.Theme != null) theme.Merge(team.Theme);
            team.Theme = theme;
            team.Logo = Images.Logo(team.LogoColor ?? "#37474F");
        }
        if (!fromSeed) return;
        var now = DateTime.Now;
        foreach (var (key, texts) in SeedTranslations ?? new())
            foreach (var lang in Languages)
                Translations.Add(new TranslationRow { LanguageId = lang.Id, Key = key, Translation = texts.TryGetValue(lang.Id, out var t) ? t : key, Location = "seed" });
        SeedTranslations = null;
        foreach (var r in Rounds)
        {
            r.StartDate = now.AddDays(-(r.StartDaysAgo ?? 0));
            r.LastSubmissionDate = now.AddDays(-(r.LastSubmissionDaysAgo ?? -14));
            if (r.FinishedDaysAgo != null) r.FinishedDate = now.AddDays(-r.FinishedDaysAgo.Value);
            r.StartDaysAgo = r.LastSubmissionDaysAgo = r.FinishedDaysAgo = null;
        }
        foreach (var rater in Raters)
        {
            var round = Rounds.First(r => r.QuestionnaireRoundID == rater.QuestionnaireRoundID);
            if (rater.RaterTypeID != 3) rater.InvitationDate = round.StartDate;
            if (rater.Answers == null) continue;
            foreach (var (statementId, value) in rater.Answers)
                Answers.Add(value.Type == JTokenType.Integer
                    ? new Answer { RaterID = rater.RaterID, StatementID = statementId, StatementOptionID = (int)value }
                    : new Answer { RaterID = rater.RaterID, StatementID = statementId, OpenTextAnswer = (string)value });
            rater.CompletedDate = round.EndDate.AddDays(-1);
            rater.Answers = null;
        }
    }

    // ---- look-ups and shared work ----

    public int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;
    [JsonIgnore] public Organisation DefaultOrganisation => Organisations.First(o => o.IsDefault);
    public Organisation Organisation(int externalId) => Organisations.FirstOrDefault(o => o.ExternalId == externalId);
    public Team Team(Guid teamId) => Organisations.SelectMany(o => o.Teams).FirstOrDefault(t => t.TeamId == teamId);
    public Organisation OrganisationOf(Team team) => Organisations.First(o => o.Teams.Contains(team));
    public Participant Participant(int id) => Participants.FirstOrDefault(p => p.ParticipantID == id);
    public Participant ParticipantByEmail(string email) =>
        Participants.FirstOrDefault(p => string.Equals(p.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
    public Questionnaire Questionnaire(int id) => Questionnaires.FirstOrDefault(q => q.QuestionnaireID == id);
    public Round Round(int id) => Rounds.FirstOrDefault(r => r.QuestionnaireRoundID == id);
    public Rater Rater(int id) => Raters.FirstOrDefault(r => r.RaterID == id);
    public bool HasBought(int participantId, Questionnaire q) => q.IsCommon || Purchases.Contains((participantId, q.QuestionnaireID));

    /// <summary>The app's GetUrlEncodedHashString: SHA-1 of the UTF-8 bytes, read back as (lossy) UTF-8, URL-encoded.</summary>
    public static string Hash(string text)
    {
        var hash = SHA1.HashData(Encoding.UTF8.GetBytes(text));
        return WebUtility.UrlEncode(Encoding.UTF8.GetString(hash, 0, hash.Length));
    }

    /// <summary>What the app sends as AuthTokenHashed for a token (LocalStorage.SetUser).</summary>
    public string AuthHash(string token, string email) => Hash(token + email + HashSalt);

    public Token Issue(Participant p)
    {
        var t = new Token { Value = Guid.NewGuid().ToString("N"), ParticipantID = p.ParticipantID, Expires = DateTime.Now.AddDays(TokenDays > 0 ? TokenDays : 30) };
        Tokens.Add(t);
        return t;
    }

    public Token LiveToken(Participant p, string value) =>
        p == null ? null : Tokens.FirstOrDefault(t => t.ParticipantID == p.ParticipantID && t.Value == value && t.Live);

    public void Send(string to, string subject, string body)
    {
        var mail = new Mail(to, subject, body, DateTime.Now);
        Outbox.Add(mail);
        Console.WriteLine($"[backend mail] to {to}: {subject}\n{body}\n");
    }

    public string RateLink(Rater r) =>
        $"https://app.example/rate?raterId={r.RaterID}&questionnaireId={Round(r.QuestionnaireRoundID).QuestionnaireID}" +
        $"&questionnaireRoundId={r.QuestionnaireRoundID}&participantId={r.ParticipantID}&languageId={r.LanguageID}";

    public void Invite(Rater r, bool reminder = false)
    {
        var p = Participant(r.ParticipantID);
        var q = Questionnaire(Round(r.QuestionnaireRoundID).QuestionnaireID);
        var who = $"{p.FirstName} {p.LastName}".Trim();
        Send(r.Email, reminder ? $"Reminder: {who} is waiting for your feedback" : $"{who} asks for your feedback",
            $"Hello {r.FirstName},\n{who} would like your feedback in \"{q.Name.In(r.LanguageID)}\"." +
            (reminder ? " You have not answered yet." : "") + $"\nOpen this link on your phone to rate: {RateLink(r)}");
    }
}
