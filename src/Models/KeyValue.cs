/*
 * Pairs a string key with a string value; ServiceBase builds query strings from arrays of these.
 */
namespace DrameMex.Mobile.Models
{
    public class KeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
