using DrameMex.Mobile.Models;
using DrameMex.Mobile.Models.Api;
using DrameMex.Mobile.Models.DTO;
using DrameMex.Mobile.Utilities;
using DrameMex.Mobile.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameMex.Mobile.Services
{
    using Extensions = DrameMex.Mobile.Utilities.Extensions;

    /// <summary>
    /// Base for API services. All requests share one HttpClient from DependencyService, and every
    /// call carries its own headers on its own request message, so calls can run at once.
    /// </summary>
    public class ServiceBase
    {
        protected readonly string _linkedInUrl = Environment.GetEnvironmentVariable("DRAMEMEX_LINKEDIN_URL") ?? "https://api.linkedin.com";
        protected readonly string _apiUrl = Environment.GetEnvironmentVariable("DRAMEMEX_API_URL") ?? "https://backend.example/api/";
        protected readonly HttpClient _httpClient;

        /// <summary>
        /// Reset to null at the start of every request, then set to an exception message or to the
        /// server's error text.
        /// </summary>
        public string LastApiError { get; set; }

        public ServiceBase()
        {
            // HttpClient must be registered with DependencyService before any service is
            // constructed.
            _httpClient = DependencyService.Get<HttpClient>();
        }

        #region Public Methods

        /// <summary>
        /// Calls the API and gets the data from the specified route.
        /// If a route has additional parameters they can be passed with key-value 
        /// parameters in the order specified by the API documentation.
        /// </summary>
        /// <param name="route">The api method to call.</param>
        /// <param name="parameters">Method parameters in key-value format.</param>
        /// <typeparam name="T">Specifies the type of data returned by the API call.</typeparam>
        /// <returns>The return type of the API method.</returns>
        protected async Task<T> Get<T>(string route, params KeyValue[] parameters)
        {
            // Uses the signed-in participant's hashed token and email from App.CurrentUser.
            return await GetInternal<T>(route, RequestAuthType.Auth, App.CurrentUser.Participant, parameters);
        }

        /// <summary>
        /// Gets LinkedIn data such as email and name
        /// </summary>
        protected async Task<T> GetLinkedIn<T>(string route, params KeyValue[] parameters)
        {
            // Headers carry the participant's LinkedIn access token.
            return await GetLinkedIn<T>(route, RequestAuthType.LinkedIn, App.CurrentUser.Participant, parameters);
        }

        /// <summary>
        /// Calls the API and gets the data from the specified route. This version does not use token and participant credentials
        /// If a route has additional parameters they can be passed with key-value 
        /// parameters in the order specified by the API documentation.
        /// </summary>
        /// <param name="route">The api method to call.</param>
        /// <param name="parameters">Method parameters in key-value format.</param>
        /// <typeparam name="T">Specifies the type of data returned by the API call.</typeparam>
        /// <returns>The return type of the API method.</returns>
        protected async Task<T> GetPreAuth<T>(string route, params KeyValue[] parameters)
        {
            return await GetInternal<T>(route, RequestAuthType.PreAuth, null, parameters);
        }

        /// <summary>
        /// The body is deserialized directly into the result type, not through APIResponseDto, and
        /// the base is always _linkedInUrl.
        /// </summary>
        private async Task<T> GetLinkedIn<T>(string route, RequestAuthType reqType, ParticipantDto participant, params KeyValue[] parameters)
        {
            LastApiError = null;
            var request = new HttpRequestMessage();
            AddHeaders(request, reqType, route, participant);

            try
            {
                // Pairs are appended as given, in array order: [(a,1),(b,2)] gives "?a=1&b=2".
                // Values are escaped; a null value is sent empty.
                var query = string.Empty;
                parameters.Do(p =>
                {
                    query += query.HasValue() ? "&" : "?";
                    query += $"{p.Key}={Uri.EscapeDataString(p.Value ?? string.Empty)}";
                });

                request.RequestUri = new Uri(_linkedInUrl + route + query);
                var response = await _httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var apiResponse = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                    if (apiResponse == null)
                    {
                        LastApiError = "LinkedIn returned error";
                        return default;
                    }
                    return apiResponse;
                }
                LastApiError = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception ex)
            {
                LastApiError = ex.Message;
            }

            return default;
        }

        private async Task<T> GetInternal<T>(string route, RequestAuthType reqType, ParticipantDto participant, params KeyValue[] parameters)
        {
            LastApiError = null;
            var request = new HttpRequestMessage();
            AddHeaders(request, reqType, route, participant);

            try
            {
                // Same query building as the LinkedIn call: the first pair gets "?" and later
                // pairs get "&".
                var query = string.Empty;
                parameters.Do(p =>
                {
                    query += query.HasValue() ? "&" : "?";
                    query += $"{p.Key}={Uri.EscapeDataString(p.Value ?? string.Empty)}";
                });
                // Only the LinkedIn auth type goes to the LinkedIn host. Every other type uses
                // _apiUrl.
                var baseUrl = reqType.Equals(RequestAuthType.LinkedIn) ? _linkedInUrl : _apiUrl;

                request.RequestUri = new Uri(baseUrl + route + query);
                var response = await _httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    // Backend responses are wrapped in APIResponseDto, so Result is unwrapped
                    // here.
                    var apiResponse = JsonConvert.DeserializeObject<APIResponseDto<T>>(await response.Content.ReadAsStringAsync());
                    if (apiResponse == null)
                    {
                        LastApiError = "The server returned an empty result";
                        return default;
                    }

                    // Result is still returned when HasError is set, so callers must check
                    // LastApiError, not only the result.
                    if (apiResponse.HasError)
                    {
                        LogService.Add(apiResponse.Error.ErrorMessage);
                        LastApiError = apiResponse.Error.ErrorMessage;
                    }
                    return apiResponse.Result;
                }
                LastApiError = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception ex)
            {
                LastApiError = ex.Message;
            }

            return default;
        }


        protected async Task<T> Post<T>(string route, object payload = null)
        {
            return await PostInternal<T>(route, payload, RequestAuthType.Auth, App.CurrentUser.Participant);
        }

        protected async Task<T> PostPreAuth<T>(string route, object payload = null)
        {
            return await PostInternal<T>(route, payload, RequestAuthType.PreAuth, null);
        }

        protected async Task<T> PostPreAuthParticipant<T>(string route, object payload = null)
        {
            // payload must be a ParticipantDto. Any other type throws InvalidCastException before
            // the request, and null fails when AddHeaders reads Email.
            return await PostInternal<T>(route, payload, RequestAuthType.PreAuthParticipant, (ParticipantDto)payload);
        }

        private async Task<T> PostInternal<T>(string route, object payload, RequestAuthType reqType, ParticipantDto participant)
        {
            LastApiError = null;
            var request = new HttpRequestMessage(HttpMethod.Post, _apiUrl + route);
            AddHeaders(request, reqType, route, participant);

            try
            {
                // A null payload is serialized as the JSON literal null.
                request.Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
                
                var response = await _httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var apiResponse = JsonConvert.DeserializeObject<APIResponseDto<T>>(await response.Content.ReadAsStringAsync());
                    if (apiResponse == null)
                    {
                        LastApiError = "The server returned an empty result";
                        return default;
                    }

                    // Every error is logged and sets LastApiError, but only errors flagged IsPublic
                    // expose their text; the others give the common error text.
                    if (apiResponse.HasError)
                    {
                        LogService.Add(apiResponse.Error.ErrorMessage);
                        LastApiError = apiResponse.Error.IsPublic ? apiResponse.Error.ErrorMessage : DependencyService.Get<LazyText>().TxtCommonError;
                    }
                    return apiResponse.Result;
                }
                LastApiError = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (Exception ex)
            {
                LastApiError = ex.Message;
            }

            return default;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the headers to the one request they belong to, so no other call shares them.
        /// Device info looks like "Android;Pixel 4;11;0".
        /// </summary>
        protected void AddHeaders(HttpRequestMessage request, RequestAuthType authType, string route, ParticipantDto participant = null)
        {
            var deviceInfo = $"{DeviceInfo.Platform};{DeviceInfo.Model};{DeviceInfo.Version.Major};{DeviceInfo.Version.Minor}";

            switch (authType)
            {
                case RequestAuthType.PreAuth:
                    {
                        // The server must hash the same string: the route without its query
                        // string, followed by the API key.
                        var hashed = Extensions.GetUrlEncodedHashString($"{route}{SharedPreferencesKeys.ApiKey}");
                        request.Headers.Add(HttpHeader.AuthHeader.ToString(), hashed);
                        request.Headers.Add(HttpHeader.DeviceInfo.ToString(), deviceInfo);
                        break;
                    }
                case RequestAuthType.PreAuthParticipant:
                    {
                        // The participant's email sits between the route and the key, so Email
                        // must not be null.
                        var hashed = Extensions.GetUrlEncodedHashString($"{route}{participant.Email}{SharedPreferencesKeys.ApiKey}");
                        request.Headers.Add(HttpHeader.AuthHeader.ToString(), hashed);
                        request.Headers.Add(HttpHeader.Email.ToString(), participant.Email);
                        request.Headers.Add(HttpHeader.DeviceInfo.ToString(), deviceInfo);
                        break;
                    }
                case RequestAuthType.LinkedIn:
                    {
                        // The LinkedIn token is sent twice, once under its own header name and
                        // once as a bearer Authorization. No device info is added.
                        request.Headers.Add("oauth2_access_token", participant.AccessTokenLinkedIn);
                        request.Headers.Add("Authorization", "bearer " + participant.AccessTokenLinkedIn);
                        break;

                    }
                default:
                    {
                        // The auth and default case sends the stored AuthTokenHashed as is, with
                        // no hashing here.
                        request.Headers.Add(HttpHeader.AuthHeader.ToString(), participant.AuthTokenHashed);
                        request.Headers.Add(HttpHeader.Email.ToString(), participant.Email);
                        request.Headers.Add(HttpHeader.DeviceInfo.ToString(), deviceInfo);
                        break;
                    }
            }
        }

        #endregion
    }
}
