/*
 * Describes an API error as a message plus an IsPublic flag.
 */
namespace DrameMex.Mobile.Models.DTO
{
    public class APIErrorResultModel
    {
        public string ErrorMessage { get; set; }
        public bool IsPublic { get; set; }
    }
}
