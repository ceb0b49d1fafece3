/*
 * Names two toast kinds, with Info as 0 and Error as 1.
 */
namespace DrameMex.Mobile.Models.Messages
{
    public enum ToastType
    {
        Info,
        Error
    }
}
