/*
 * Holds app-wide compile-time constants: a help page address and two fixed numeric type IDs.
 */
namespace DrameMex.Mobile.Constants
{
    public class GeneralConstants
    {
        //URLs
        public const string HelpWebViewUrl = "https://www.feedbackguide.example/userguide";

        //Special IDs
        public const int StatementOptionTypeID = 2;
        public const int SelfRaterTypeId = 3;
    }
}
