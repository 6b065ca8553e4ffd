/*
 * Boots the game once and checks the result: the MainScreen-2.0 scene is loaded, 500 diamonds are
 * shown, deck 0 is owned and the decks market button is interactable.
 */
using GameHost;
using Xunit;

namespace GameTests
{
    public class StartupTests
    {
        [Fact]
        public void BootReachesTheMainMenuWithThePlayersAccount() => Isolated.Run(() =>
        {
            var session = Play.Boot();
            Assert.Contains("MainScreen-2.0", UnityEngine.Engine.LoadedScenes());
            Assert.Equal("500", Play.Text("DiamondsText"));
            Assert.Contains(0, Backend.UserInfoService.userInfo.decks);
            Assert.True(Session.Find("DecksMarketButton").GetComponent<UnityEngine.UI.Button>().IsInteractable());
        });
    }
}
