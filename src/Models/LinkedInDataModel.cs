/*
 * Maps a JSON profile payload: an email address, localized first and last names, an id and a list
 * of elements. The nested Element and Handle types read each element's handle and the email
 * address inside it. Only the name fields and nested keys carry explicit JSON names.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    public class LinkedInDataModel
    {
        public String EmailAddress { get; set; }
        [JsonProperty("localizedFirstName")]
        public String LocalizedFirstName { get; set; }
        [JsonProperty("localizedLastName")]
        public String LocalizedLastName { get; set; }
        public String Id { get; set; }
        public List<Element> elements { get; set; }

        public class Element
        {
            /// <summary>
            /// The JSON key ends in a tilde, which a C# name cannot hold, so the attribute maps
            /// that key onto HandleTilde while handle takes the plain key.
            /// </summary>
            [JsonProperty("handle~")]
            public Handle HandleTilde { get; set; }
            public string handle { get; set; }
        }

        public class Handle
        {
            [JsonProperty("emailAddress")]
            public string EmailAddress { get; set; }
        }
    }
}
