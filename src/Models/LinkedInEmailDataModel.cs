/*
 * Maps a JSON payload holding a list of elements, each with a handle and, under the tilde-suffixed
 * key, an object carrying an email address; these Element and Handle types are separate from the
 * nested ones.
 */
using System;
using System.Collections.Generic;

namespace DrameMex.Mobile.Models
{
    using Newtonsoft.Json;

    public class LinkedInEmailDataModel
    {
        public List<Element> elements { get; set; }
    }

    public class Element
    {
        [JsonProperty("handle~")]
        public Handle HandleTilde { get; set; }
        public String handle { get; set; }
    }

    public class Handle
    {
        [JsonProperty("emailAddress")]
        public String EmailAddress { get; set; }
    }
}
