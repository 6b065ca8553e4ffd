using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>What a player does to reach the places the tests start from, through the host.</summary>
    static class Play
    {
        /// <summary>Boots the game to the main menu with the backend Ready.</summary>
        public static Session Boot()
        {
            var session = Session.Start();
            session.Wait(5f);
            Assert.Equal(Backend.State.Ready, Backend.CurrentState);
            return session;
        }

        /// <summary>From the main menu into a game, through the tutorial prompt or the pre-game panel.</summary>
        public static Session StartGame(this Session session, bool tutorial = false)
        {
            if (tutorial)
            {
                session.Click("PlayButton", 1f);
                session.Click("TutorialYesButton", 1.5f);
            }
            else
            {
                session.OpenPreGame();
                session.Click("PreGamePlayButton", 1f);
            }
            session.Wait(4f);
            Assert.Equal(MelveviaGame.GameState.PLAY, Game.state);
            return session;
        }

        /// <summary>From the main menu to the pre-game panel, answering No to the first tutorial prompt.</summary>
        public static void OpenPreGame(this Session session)
        {
            session.Click("PlayButton", 1f);
            session.Click("TutorialNoButton", 1.5f);
        }

        /// <summary>Runs a command and fails on a press that something else caught.</summary>
        public static void Click(this Session session, string name, float wait = 0.5f)
        {
            Assert.Equal(string.Empty, session.Run("click " + name));
            session.Wait(wait);
        }

        /// <summary>Steps frames until done holds; fails after the given seconds.</summary>
        public static void Until(this Session session, System.Func<bool> done, float seconds = 10f)
        {
            for (int frame = 0; !done(); frame++)
            {
                Assert.True(frame < seconds * 60f, "timed out");
                session.Frames(1);
            }
        }

        public static T Find<T>() where T : Component
        {
            return Engine.Objects().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        public static MelveviaGame Game => Find<MelveviaGame>();

        public static string Text(string name) => Session.Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }
}
