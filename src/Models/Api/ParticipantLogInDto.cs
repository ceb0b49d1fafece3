/*
 * Request body for signing in: credentials plus an organisation ID.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class ParticipantLogInDto
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public int OrganizationID { get; set; }
    }
}
