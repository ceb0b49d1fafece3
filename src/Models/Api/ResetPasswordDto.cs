/*
 * Carries the email address for a password reset request.
 */
namespace DrameMex.Mobile.Models.Api
{
    public class ResetPasswordDto
    {
        public string Email { get; set; }
    }
}
