using Xunit;

namespace DrameMex.Tests
{
    public class SignInTests
    {
        [Fact]
        public void LogInWithRightCredentialsOpensTheDashboard()
        {
            using var session = new Session();
            Assert.Contains("==== AppTypePage ====", session.Screen);

            var screen = session.LogIn();

            Assert.Contains("==== DashboardPage ====", screen);
            Assert.Contains("Leadership 360", screen);
        }
    }
}
