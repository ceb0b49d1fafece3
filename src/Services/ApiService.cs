/*
 * Wraps the backend's HTTP endpoints as typed async calls. Each one builds a relative path plus
 * query parameters (KeyValue pairs) or a body DTO and hands it to a base-class helper: Get, Post,
 * their PreAuth variants, PostPreAuthParticipant or GetLinkedIn. Many calls read ids, language or
 * organization from the shared App.CurrentUser, so its Participant (and, for some, Organization)
 * must be filled in before they run. GetLogo alone builds its own HttpRequestMessage, using the
 * base class's header setup and client. GetLinkedInUserData chains two LinkedIn requests and
 * reports failure through LastApiError and a null result rather than by throwing.
 */
using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DrameMex.Mobile.Services
{
    public class ApiService : ServiceBase
    {
        /// <summary>
        /// Uses plain Get rather than GetPreAuth, with the participant id concatenated straight
        /// into the query string.
        /// </summary>
        internal async Task<bool> LogOutAsync(int participantID)
        {
            string url = "api/participant/getlogout?participantID=" + participantID;

            return await Get<bool>(url);
        }

        internal async Task<ColorThemeDto> GetDefaultColorTheme(AppType appType)
        {
            // bool.ToString yields "True" or "False", so AppType.Private sends isPrivate=True and
            // any other type sends isPrivate=False.
            return await GetPreAuth<ColorThemeDto>("api/branding/defaultcolortheme", new[]
            {
                new KeyValue()
                {
                    Key = "isPrivate",
                    Value = (appType == AppType.Private).ToString(),
                }
            });
        }

        internal async Task<RaterDto> GetRater(int raterId)
        {
            return await GetPreAuth<RaterDto>("api/rater/get", new[]
            {
                new KeyValue()
                {
                    Key = "id",
                    Value = raterId.ToString()
                }
            });
        }

        /// <summary>
        /// Both Key and Translation are set to the untranslated text, so the server records it
        /// untranslated along with the calling location. The locally built DTO is returned whatever
        /// bool the post yields, and LanguageService adds that object to the current translation
        /// list.
        /// </summary>
        internal async Task<CompanionTranslationDto> CreateTranslation(string text, string location)
        {
            var translation = new CompanionTranslationDto()
            {
                Key = text,
                Translation = text,
                Location = location,
            };
            await PostPreAuth<bool>("api/translations/create", translation);
            return translation;
        }

        internal async Task<RoundDto> GetQuestionnaireRaterRound(int questionnaireId, int languageId)
        {
            // The organizationID comes from App.CurrentUser.Participant.OrganisationID, so a
            // participant must be loaded first, or the call throws before any request is sent.
            return await GetPreAuth<RoundDto>("api/questionnaireroundforrater/get", new[]
             {
                new KeyValue()
                {
                    Key = "questionnaireID",
                    Value = questionnaireId.ToString()
                },
                new KeyValue()
                {
                    Key = "organizationID",
                    Value = App.CurrentUser.Participant.OrganisationID.ToString()
                },
                new KeyValue()
                {
                    Key = "languageID",
                    Value = languageId.ToString()
                }
            });
        }

        internal async Task<ParticipantDto> GetParticipant(int participantToRateId)
        {
            return await GetPreAuth<ParticipantDto>("api/participant/getparticipantbyid", new[]
            {
                new KeyValue()
                {
                    Key = "participantID",
                    Value = participantToRateId.ToString()
                }
            });
        }

        internal async Task<bool> CanRaterRate(int raterId, int questionnaireRoundId)
        {
            return await GetPreAuth<bool>("api/rater/getcanrate", new[]
            {
                new KeyValue()
                {
                    Key = "raterID",
                    Value = raterId.ToString()
                },
                new KeyValue()
                {
                    Key = "questionnaireRoundID",
                    Value = questionnaireRoundId.ToString()
                },
            });
        }

        internal async Task<Guid?> FindTeamId(string accessCode)
        {
            // The result is a nullable Guid, so callers must handle a null team id.
            return await GetPreAuth<Guid?>("api/branding/findteamfromaccess", new[]
            {
                new KeyValue()
                {
                    Key = "accesscode",
                    Value = accessCode
                }
            });
        }

        internal async Task<ColorThemeDto> GetColorTheme(Guid teamId)
        {
            // The endpoint returns a wrapper whose JsonData holds the theme as a JSON string,
            // which is then deserialized a second time.
            var theme = await GetPreAuth<ColorThemeJsonDto>("api/branding/colortheme", new[]
            {
                new KeyValue()
                {
                    Key = "teamid",
                    Value = teamId.ToString()
                }
            });

            // A null wrapper or null JsonData gives null, which CurrentUserService replaces with
            // the default corporate theme.
            return theme?.JsonData == null ? null : JsonConvert.DeserializeObject<ColorThemeDto>(theme.JsonData);
        }

        internal async Task<byte[]> GetLogo(Guid teamId)
        {
            var url = "api/branding/logo";
            var request = new HttpRequestMessage();
            // Headers are added while url is still the bare path, so AddHeaders sees
            // "api/branding/logo" without the teamid query appended below.
            AddHeaders(request, RequestAuthType.PreAuth, url);
            url += $"?teamid={teamId}";
            request.RequestUri = new Uri(_apiUrl + url);

            // EnsureSuccessStatusCode throws on a non-success status. It does not return an empty
            // array in that case.
            var response = await _httpClient.SendAsync(request);
            return await response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync();
        }

        internal async Task<List<CompanionTranslationDto>> GetTranslationsAsync(int languageId)
        {
            var translations = await GetPreAuth<List<CompanionTranslationDto>>("api/translations/all", new[]
            {
                new KeyValue()
                {
                    Key = "languageId",
                    Value = languageId.ToString()
                }
            });

            return translations;
        }

        internal async Task<CompanionOrganizationDto> GetOrganizationAsync(Guid teamId)
        {
            return await GetPreAuth<CompanionOrganizationDto>("api/branding/organization", new[]
            {
                new KeyValue()
                {
                    Key = "teamId",
                    Value = teamId.ToString()
                }
            });
        }

        internal async Task<bool> IsLoggedIn(string authToken, string email)
        {
            // Token and email travel as query parameters; CurrentUserService.Initialize uses the
            // result to decide whether a stored login is still valid.
            return await GetPreAuth<bool>("api/participant/isauthenticated", new[]
            {
                new KeyValue()
                {
                    Key = "token",
                    Value = authToken
                },
                new KeyValue()
                {
                    Key = "email",
                    Value = email
                },
            });
        }

        internal async Task<QuestionnaireRoundDto> StartQuestionnaireRound(QuestionnaireRoundDto questionnaireRound)
        {
            // Participant id and effective language are read from App.CurrentUser at call time and
            // interpolated into the query, while the round itself is the body.
            var url = $"api/questionnaire/addquestionnaireround?participantID={App.CurrentUser.Participant.ParticipantID}&languageID={App.CurrentUser.EffectiveLanguage}";

            return await Post<QuestionnaireRoundDto>(url, questionnaireRound);
        }

        internal async Task<ParticipantDto> LoginAsync(string username, string password)
        {
            var log = new ParticipantLogInDto()
            {
                Email = username,
                Password = password,
                OrganizationID = App.CurrentUser.EffectiveOrganization,
            };

            return await PostPreAuth<ParticipantDto>("api/participant/login", log);
        }

        internal async Task UpdateRater(RaterDto rater)
        {
            // The rater id appears both in the path and inside the posted body; the int the server
            // returns is discarded.
            await Post<int>($"api/rater/update/{rater.RaterID}", rater);
        }

        internal async Task<bool> ResetPassword(string email)
        {
            var reset = new ResetPasswordDto()
            {
                Email = email,
            };

            return await PostPreAuth<bool>("api/email/sendforgottenpassword", reset);
        }

        public async Task<ParticipantDto> AddParticipant(ParticipantDto participant)
        {
            return await PostPreAuth<ParticipantDto>("api/participant/add", participant);
        }

        public async Task<bool> PurchaseQuestionnaire(int questionnaireId, ParticipantDto participant)
        {
            // Only the participant's id is taken from the participant object; the rest of it is
            // not sent.
            var purchase = new PurchaseQuestionnaireDto()
            {
                ParticipantID = participant.ParticipantID,
                QuestionnaireID = questionnaireId,
            };
            return await Post<bool>("api/questionnairepayment/add", purchase);
        }

        internal async Task<bool> FinishRound(int questionnaireRoundId)
        {
            // The round ID is part of the path and there is no body.
            return await Post<bool>("api/questionnaire/finishround/" + questionnaireRoundId, null);
        }

        internal async Task<bool> SendReminders(int questionnaireRoundId)
        {
            var url = $"api/email/sendremindraters?questionnaireRoundID={questionnaireRoundId}";
            // Unlike FinishRound, the round id goes in the query string, and there is no body.
            return await Post<bool>(url, null);
        }

        public async Task<ParticipantDto> UpdateParticipant(ParticipantDto participant)
        {
            return await Post<ParticipantDto>("api/participant/update", participant);
        }

        public async Task<ParticipantDto> AddOrUpdateParticipant(ParticipantDto participant)
        {
            return await PostPreAuthParticipant<ParticipantDto>("api/participant/addorupdate", participant);
        }

        internal async Task<bool> SendRateAnswers(List<RateAnswerDto> answers)
        {
            // The whole list of answers is posted in one request.
            return await PostPreAuth<bool>("api/statement/post", answers);
        }

        internal async Task<List<QuestionnaireDto>> GetQuestionnairesAsync()
        {
            var dashboard = await Get<DashboardDto>("api/questionnaire/getquestionnaires", new[]
            {
                new KeyValue()
                {
                    Key = "participantID",
                    Value = App.CurrentUser.Participant.ParticipantID.ToString()
                }
            });

            // A null dashboard becomes an empty list, so callers can enumerate without a null
            // check on the dashboard.
            return dashboard != null ? dashboard.Questionnaires : new List<QuestionnaireDto>();
        }

        public async Task<EditProfileSelectItemsDto> GetEditProfileSelectItems(int languageId)
        {
            return await Get<EditProfileSelectItemsDto>("api/participant/editprofileselectitems", new[]
            {
                new KeyValue()
                {
                    Key = "languageID",
                    Value = languageId.ToString()
                },
                new KeyValue()
                {
                    Key = "organizationID",
                    Value = App.CurrentUser.Organization.ExternalId.ToString()
                }
            });
        }

        internal async Task<OnGoingRoundDto> GetOnGoingRoundData(int questionnaireRoundId)
        {
            return await Get<OnGoingRoundDto>("api/participantquestionnaireround/getratersummaryround", new[]
            {
                new KeyValue()
                {
                    Key = "questionnaireRoundID",
                    Value = questionnaireRoundId.ToString()
                },
                new KeyValue()
                {
                    Key = "participantID",
                    Value = App.CurrentUser.Participant.ParticipantID.ToString()
                }
            });
        }

        internal async Task<LinkedInDataModel> GetLinkedInUserData(string accessToken)
        {
            try
            {
                // A blank token returns null straight away, without touching LastApiError.
                if (string.IsNullOrWhiteSpace(accessToken))
                    return null;

                // The token is stored on the current participant before any request, so it stays
                // set even if the lookups below fail.
                App.CurrentUser.Participant.AccessTokenLinkedIn = accessToken;

                // The LinkedIn helper receives a path starting with a slash and passes the token
                // as the oauth2_access_token query parameter.
                var user = await GetLinkedIn<LinkedInDataModel>("/v2/me/", new[]
                {
                    new KeyValue()
                    {
                        Key = "oauth2_access_token",
                        Value = accessToken
                    }
                });

                if (user != null)
                {
                    //The email address needs a separate request
                    var emailAddress = await GetLinkedIn<LinkedInDataModel>("/v2/emailAddress/", new[]
                    {
                            new KeyValue()
                            {
                                Key = "q",
                                Value = "members"
                            },
                            new KeyValue()
                            {
                                Key = "projection",
                                Value = "(elements*(handle~))"
                            },
                            new KeyValue()
                            {
                                Key = "oauth2_access_token",
                                Value = accessToken
                            }
                    });

                    // Only when the email response has an elements list is the first element's
                    // email copied onto the user and the user returned.
                    if (emailAddress?.elements != null)
                    {
                        user.EmailAddress = emailAddress?.elements.FirstOrDefault().HandleTilde.EmailAddress;
                        return user;
                    }
                }

                // Reached when either LinkedIn response is missing, so the caller gets null with
                // this message.
                LastApiError = "Failed to retreive user data";
            }
            catch (Exception ex)
            {
                // Any exception, including one from the current participant being unset, is turned
                // into its message in LastApiError and a null result.
                LastApiError = ex.Message;
            }

            return null;
        }

        internal async Task<int> AddRater(RaterDto rater)
        {
            // The server's int reply is returned unchanged.
            return await Post<int>("api/rater/add", rater);
        }

        public async Task<List<QuestionnaireStatementDto>> GetPreviewQuestionnaireData(int questionnaireId)
        {
            return await Get<List<QuestionnaireStatementDto>>("api/questionnaire/getquestionnairecategorywithstatements", new[]
            {
                new KeyValue()
                {
                    Key = "questionnaireID",
                    Value = questionnaireId.ToString()
                },
                new KeyValue()
                {
                    Key = "languageID",
                    Value = App.CurrentUser.EffectiveLanguage.ToString()
                },
            });
        }

        public async Task<QuestionnaireRoundResultDto> GetQuestionnaireRoundResult(int questionnaireRoundId)
        {
            // The teamId value comes from TeamId?.ToString(), so it is null for a user without a
            // team; the organization and language also come from App.CurrentUser.
            return await Get<QuestionnaireRoundResultDto>("api/questionnaire/getquestionnaireroundresults", new[]
            {
                new KeyValue()
                {
                    Key = "questionnaireRoundID",
                    Value = questionnaireRoundId.ToString()
                },
                new KeyValue()
                {
                    Key = "organizationID",
                    Value = App.CurrentUser.Organization.ExternalId.ToString()
                },
                new KeyValue()
                {
                    Key = "teamId",
                    Value = App.CurrentUser.TeamId?.ToString()
                },
                new KeyValue()
                {
                    Key = "languageID",
                    Value = App.CurrentUser.EffectiveLanguage.ToString()
                },
            });
        }
    }
}
