/*
 * Holds an access token string together with the date and time it expires.
 */
using System;

namespace DrameMex.Mobile.Models
{
    public class LinkedInAccessTokenData
    {
        public string AccessToken { get; set; }
        public DateTime ExpDate { get; set; }
    }
}
