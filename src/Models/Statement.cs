/*
 * Declares a model class with no members.
 */
namespace DrameMex.Mobile.Models
{
    public class Statement
    {
    }
}
