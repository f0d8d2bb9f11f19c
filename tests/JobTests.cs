using System.IO;
using SinglePlayerOnline.Configs;
using Newtonsoft.Json;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using Xunit;

namespace SinglePlayerOnline.Tests
{
    /// <summary>One test a job, all through the one connection the fixture's start opened.</summary>
    public partial class GameTests : IClassFixture<Session>
    {
        private readonly Session _game;

        public GameTests(Session game)
        {
            _game = game;
        }

        [Fact]
        public void StartReadsTheConfigAndConnects()
        {
            // Order matters. The fixture's Session takes exactly these three messages before the
            // game starts.
            Assert.Equal(new[] {"::5|+|1.0.5", "::0|+|Tester", "::1|+|Bannerlord"}, _game.Handshake);
            Assert.True(_game.Shows("Connected to server!"));
        }

        [Fact]
        public void FirstStartAsksForANameAndWritesTheConfig()
        {
            var report = Session.InOwnDomain(() =>
            {
                var session = new Session(false, true, 0);
                // Send is clicked before anything is typed, so the empty name must be refused with
                // "Send is disabled.", as asserted below.
                InformationManager.Click(true);
                InformationManager.Type("Newcomer");
                InformationManager.Click(true);
                var config = JsonConvert.DeserializeObject<User>(File.ReadAllText(Client.modulePath + Client.ConfigName));
                // Receive gives the first message after the name was accepted.
                Session.Report(config.UserName + "|" + session.Receive() + "|" + session.Shown);
            });
            Assert.StartsWith("Newcomer|::5|+|1.0.5|", report);
            Assert.Contains("Send is disabled.", report);
        }

        [Fact]
        public void F10ThenSendOrEnterSendsTheTypedTextOnceAndCancelSendsNothing()
        {
            // Each button in turn runs over the same connection and must leave no inquiry open.
            foreach (var button in new[] {"Send", "Cancel", "Enter"})
            {
                Input.Pressed = "F10";
                // One tick with F10 opens the inquiry. The key is released so that the next tick
                // does not see it again.
                _game.Main.OnApplicationTick(0);
                Input.Pressed = null;
                InformationManager.Type("hello by " + button);
                if (button != "Enter")
                    InformationManager.Click(button == "Send");
                // Enter is held while waiting. After Send the null check shows Enter does not send
                // the text a second time. After Cancel nothing goes out.
                Input.Pressed = "Enter";
                if (button != "Cancel")
                    Assert.Equal("hello by " + button, _game.Receive());
                Assert.Null(_game.Receive(1));
                Input.Pressed = null;
                Assert.Null(InformationManager.Inquiry);
            }
        }

        [Fact]
        public void ServerTextAndEventsAreShown()
        {
            _game.Send("Bob: hi there");
            _game.Send("[EVENT] Bob: Got wounded during a combat!");
            Assert.True(_game.Shows("Bob: hi there"));
            Assert.True(_game.Shows("[EVENT] Bob: Got wounded"));
        }

        [Fact]
        public void RenameChangesTheConfigAndTheServerName()
        {
            Client.SendData("/rename Sir Tester");
            // The space is removed: "Sir Tester" becomes "SirTester".
            Assert.Equal("::0|+|SirTester", _game.Receive());
            Assert.Contains("\"UserName\": \"SirTester\"", File.ReadAllText(Client.modulePath + Client.ConfigName));
            // Restores the Tester config for later tests.
            Session.WriteConfig(false);
        }

        [Theory]
        [InlineData("/onlinecount", "::3", "Players online: 2")]
        [InlineData("/whoisonline", "::4", "Online: Tester, Bob")]
        public void QueriesAskTheServerAndShowItsAnswer(string command, string request, string answer)
        {
            Client.SendData(command);
            Assert.Equal(request, _game.Receive());
            // The answer is only what this test's server sends back. The game just shows it.
            _game.Send(answer);
            Assert.True(_game.Shows(answer));
        }

        [Fact]
        public void PrivateMessageNamesTheUser()
        {
            Client.SendData("/pm Bob see you at Pravend");
            Assert.Equal("::6|+|Bob|+|see you at Pravend", _game.Receive());
        }

        [Fact]
        public void SendMoneyTakesTheGoldAndSendsTheOffer()
        {
            var gold = Hero.MainHero.Gold;
            Client.SendData("/sendmoney Bob 100");
            Assert.Equal("::8|+|2|+|Bob|+|100", _game.Receive());
            // The gold is taken when the offer is sent, before anyone accepts it.
            Assert.Equal(gold - 100, Hero.MainHero.Gold);
        }

        [Fact]
        public void AcceptedGoldIsAdded()
        {
            var gold = Hero.MainHero.Gold;
            _game.Send("|+| Money 250");
            Client.SendData("/acceptmoney");
            // The gold may change after SendData returns, so this polls.
            Assert.True(Session.Eventually(() => Hero.MainHero.Gold == gold + 250));

            // A later offer replaces the pending one and is still open after the first's 15 s.
            _game.Send("|+| Money 10");
            System.Threading.Thread.Sleep(2000);
            _game.Send("|+| Money 20");
            // 2 + 13 = 15 s after the first offer, but only 13 s after the second. 270 = 250 + 20,
            // so the offer of 10 is never added.
            System.Threading.Thread.Sleep(13000);
            Client.SendData("/acceptmoney");
            Assert.True(Session.Eventually(() => Hero.MainHero.Gold == gold + 270));
        }

        [Fact]
        public void PlayerEventsAreSentAndOthersAreNot()
        {
            CampaignEvents.HeroesMarried.Invoke(new Hero("Carol"), Hero.MainHero, true);
            Assert.Equal("::7|+|Married with Carol! Don't forget to to send your best wishes to them.", _game.Receive());
            CampaignEvents.TournamentWon.Invoke(Hero.MainHero.CharacterObject, new Town {Name = "Pravend"});
            Assert.Equal("::7|+|Won the tournament at Pravend!", _game.Receive());
            CampaignEvents.HeroWounded.Invoke(Hero.MainHero);
            Assert.Equal("::7|+|Got wounded during a combat!", _game.Receive());

            // Events about other heroes send nothing. One Receive(1) covers all three.
            CampaignEvents.HeroesMarried.Invoke(new Hero("Carol"), new Hero("Dan"), true);
            CampaignEvents.TournamentWon.Invoke(new Hero("Dan").CharacterObject, new Town {Name = "Pravend"});
            CampaignEvents.HeroWounded.Invoke(new Hero("Dan"));
            Assert.Null(_game.Receive(1));
        }

        [Fact]
        public void WarIsWordedFromTheSideThatDeclaredIt()
        {
            var home = new Clan {Name = "Home", Heroes = new[] {Hero.MainHero}};
            CampaignEvents.WarDeclared.Invoke(home, new Clan {Name = "Vlandia"});
            // The wording turns on which side holds the main hero's clan.
            Assert.Equal("::7|+|" + Client.UserName + "'s faction; Home Has declared war on Vlandia", _game.Receive());
            CampaignEvents.WarDeclared.Invoke(new Clan {Name = "Sturgia"}, home);
            Assert.Equal("::7|+|Sturgia Has declared war on " + Client.UserName + "'s faction; Home", _game.Receive());
        }

        [Fact]
        public void LeavingSendsTwoAndClosesTheConnection()
        {
            // "::2" then "" from the closed connection, joined by "|".
            Assert.Equal("::2|", Session.InOwnDomain(() =>
            {
                var session = new Session(true, true, 1);
                // Run in a domain of its own, because Client keeps one connection per AppDomain
                // and this ends it.
                session.Main.OnSubModuleUnloaded();
                Session.Report(session.Receive() + "|" + session.Receive());
            }));
        }
    }
}
