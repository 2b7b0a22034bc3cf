// Tests of the UniNote client: the session (J1 start and sign in; J2 user log).
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace UniNote.Tests
{
    public class SessionTests
    {
        [Fact]
        public void J1_start_signs_in_with_the_stored_token_then_the_dashboard_opens()
        {
            // The stored token signs in as member 2, so the session's idMember reads "2".
            using var app = new App("token-2");
            Assert.Equal("2", app.gameManager.idMember);
            Assert.Equal("Dashboard", SceneManager.GetActiveScene().name);
            Assert.NotNull(App.Find<WS_Dashboard>());
            Assert.Contains("idMember=2", app.Do("show --- APP MANAGER ---"));
        }
    }
}
