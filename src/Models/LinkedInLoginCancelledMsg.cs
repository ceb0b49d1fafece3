/*
 * An empty class with no members, so only its type can carry meaning where it is used.
 */
namespace DrameMex.Mobile.Models
{
    public class LinkedInLoginCancelledMsg
    {
    }
}
