/*
 * Wraps a single value of any type in its Data property.
 */
namespace DrameMex.Mobile.Models
{
    public class NavigationData
    {
        public object Data { get; set; }
    }
}
