/*
 * Reads a rating link's query string into RatingPageData and returns null for a null link or any
 * parse failure.
 */
using DrameMex.Mobile.Models.Navigation;
using System;

namespace DrameMex.Mobile.Utilities
{
    public class UrlConverter
    {
        public static RatingPageData PrepareRaterPageData(string url)
        {
            if (url == null)
            {
                return null;
            }

            try
            {
                var urlstr = url?.Split('?')[1];
                string[] @params = urlstr?.Split('&');

                // Values are taken by position, not by name. Exactly five pairs are expected, so
                // "?a=1&b=2&c=3&d=4&e=5" gives RaterId 1 and LanguageId 5.
                if (@params.Length != 5)
                {
                    throw new Exception("Incorrect number of link parameters " + url);
                }

                var data = new RatingPageData();

                data.RaterId = Convert.ToInt32(@params[0].Split('=')[1]);
                data.QuestionnaireId = Convert.ToInt32(@params[1].Split('=')[1]);
                data.QuestionnaireRoundId = Convert.ToInt32(@params[2].Split('=')[1]);
                data.ParticipantId = Convert.ToInt32(@params[3].Split('=')[1]);
                data.LanguageId = Convert.ToInt32(@params[4].Split('=')[1]);

                return data;
            }
            catch
            {
                // A link without "?", a pair without "=" or a non-integer value also ends here.
                return null;
            }
        }
    }
}
