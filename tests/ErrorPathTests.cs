using TaleWorlds.CampaignSystem;
using Xunit;

namespace SinglePlayerOnline.Tests
{
    /// <summary>The error paths the jobs rest on.</summary>
    public partial class GameTests
    {
        [Fact]
        public void NoServerIsReported()
        {
            // No listener and no handshake, so the error must come from the start itself.
            Assert.Contains("Can't connect to server!!!", Session.InOwnDomain(() =>
                Session.Report(new Session(true, false, 0).Shown.ToString())));
        }

        [Fact]
        public void ServerClosingTheConnectionIsReportedOnce()
        {
            var shown = Session.InOwnDomain(() =>
            {
                var session = new Session(true, true, 1);
                // The server side closes the connection, and Shows then waits up to 5 s for the
                // report.
                session.Close();
                session.Shows("Connection lost to server!");
                Session.Report(session.Shown.ToString());
            });
            Assert.EndsWith("Connection lost to server!", shown.Trim());
            // \r is removed so that the check holds for either line ending.
            Assert.DoesNotContain("\n\n", shown.Replace("\r", ""));
        }

        [Fact]
        public void SendMoneyKeepsTheGoldWhenNegativeOrTooMuch()
        {
            var gold = Hero.MainHero.Gold;
            Client.SendData("/sendmoney Bob -5");
            Assert.True(_game.Shows("You can't send a negative amount of gold!"));
            Client.SendData("/sendmoney Bob " + (gold + 1));
            Assert.True(_game.Shows("You don't have enough gold to send!"));
            // Neither refused amount may reach the server. Receive(1) waits one second.
            Assert.Null(_game.Receive(1));
            Assert.Equal(gold, Hero.MainHero.Gold);
        }

        [Fact]
        public void GoldNotAcceptedWithinFifteenSecondsIsNotAdded()
        {
            var gold = Hero.MainHero.Gold;
            _game.Send("|+| Money 250");
            // 15.5 s is past the 15 s the offer allows.
            System.Threading.Thread.Sleep(15500);
            Client.SendData("/acceptmoney");
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(gold, Hero.MainHero.Gold);
        }

        [Fact]
        public void DisabledNotificationsSendNoEventsAndSkipReceivedOnes()
        {
            // Both the file and the loaded settings are set, and both are reset in finally. The
            // fixture is shared, so later tests need notifications on.
            Session.WriteConfig(true);
            Client.UserConfigs.disableNotifications = true;
            try
            {
                CampaignEvents.HeroWounded.Invoke(Hero.MainHero);
                Assert.Null(_game.Receive(1));
                _game.Send("[EVENT] Bob: Won the tournament at Sargot!");
                _game.Send("Bob: still here");
                Assert.True(_game.Shows("Bob: still here"));
                // The plain line after the event shows, so the event had its time to show and was
                // skipped.
                Assert.DoesNotContain("Sargot", _game.Shown.ToString());
            }
            finally
            {
                Session.WriteConfig(false);
                Client.UserConfigs.disableNotifications = false;
            }
        }
    }
}
