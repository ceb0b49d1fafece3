/*
 * Pairs an integer id with a string value and holds nothing more.
 */
namespace DrameMex.Mobile.Models
{
    public class IdValue
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
