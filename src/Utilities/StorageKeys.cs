/*
 * Two storage keys, with AppLanguage as 0 and AppLanguage2 as 1.
 */
namespace DrameMex.Mobile.Utilities
{
    public enum StorageKeys
    {
        AppLanguage,
        AppLanguage2
    }
}
