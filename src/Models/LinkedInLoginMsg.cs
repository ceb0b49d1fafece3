/*
 * Carries an access token and its expiry time, both held as strings.
 */
namespace DrameMex.Mobile.Models
{
    public class LinkedInLoginMsg
    {
        public string LinkedInAccessToken { get; set; }
        public string LinkedInAccessTokenExpTime { get; set; }
    }
}
