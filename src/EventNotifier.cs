/*
 * Announces the player's campaign milestones to the server as code 7 event texts. RegisterEvents
 * subscribes four campaign listeners tied to this instance. Each listener stops when offline or
 * when notifications are switched off, and sends only when the main hero is involved. Each message
 * goes through Client.SendData.
 */
using System.IO;
using Newtonsoft.Json;
using SinglePlayerOnline.Configs;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;

namespace SinglePlayerOnline
{
    public class EventNotifier
    {
        public void RegisterEvents()
        {
            // The third callback argument is not used. Whichever spouse is the main hero, the
            // message names the other one.
            CampaignEvents.HeroesMarried.AddNonSerializedListener(this, (firstSpouse, secondSpouse, arg3) =>
            {
                if (!Client.Connection.Connected)
                {
                    return;
                }

                // The switch is read from the file on disk each time rather than from
                // Client.UserConfigs, so every listener follows whatever the file holds when its
                // event fires.
                var content = File.ReadAllText(Client.modulePath + Client.ConfigName);

                var userConfigs = JsonConvert.DeserializeObject<User>(content);

                if (userConfigs.disableNotifications)
                {
                    return;
                }

                if (firstSpouse == Hero.MainHero)
                {
                    // SendData's Task is not awaited, so the write can finish on the thread pool
                    // after the listener has returned.
                    Client.SendData(Client.ArgumentPrefix + 7 + Client.ArgumentSeparator +
                                    "Married with " + secondSpouse.Name +
                                    "! Don't forget to to send your best wishes to them.");
                }
                else if (secondSpouse == Hero.MainHero)
                {
                    Client.SendData(Client.ArgumentPrefix + 7 + Client.ArgumentSeparator +
                                    "Married with " + firstSpouse.Name +
                                    "! Don't forget to to send your best wishes to them.");
                }
            });

            CampaignEvents.TournamentWon.AddNonSerializedListener(this, (winner, town) =>
            {
                if (!Client.Connection.Connected)
                {
                    return;
                }

                var content = File.ReadAllText(Client.modulePath + Client.ConfigName);

                var userConfigs = JsonConvert.DeserializeObject<User>(content);

                if (userConfigs.disableNotifications)
                {
                    return;
                }

                // Only a win by the player character is sent, with the town's name; wins by anyone
                // else are ignored.
                if (winner.IsPlayerCharacter)
                {
                    Client.SendData(Client.ArgumentPrefix + 7 + Client.ArgumentSeparator +
                                    "Won the tournament at " +
                                    town.Name + "!");
                }
            });

            // This event fires for any wounded hero, so the check below keeps only the main hero.
            CampaignEvents.HeroWounded.AddNonSerializedListener(this, hero =>
            {
                if (!Client.Connection.Connected)
                {
                    return;
                }

                var content = File.ReadAllText(Client.modulePath + Client.ConfigName);

                var userConfigs = JsonConvert.DeserializeObject<User>(content);

                if (userConfigs.disableNotifications)
                {
                    return;
                }

                if (Hero.MainHero == hero)
                {
                    Client.SendData(Client.ArgumentPrefix + 7 + Client.ArgumentSeparator +
                                    "Got wounded during a combat!");
                }
            });

            CampaignEvents.WarDeclared.AddNonSerializedListener(this, (declaringFaction, targetFaction) =>
            {
                if (!Client.Connection.Connected)
                {
                    return;
                }

                var content = File.ReadAllText(Client.modulePath + Client.ConfigName);

                var userConfigs = JsonConvert.DeserializeObject<User>(content);

                if (userConfigs.disableNotifications)
                {
                    return;
                }

                // The declaring side is checked first. When the main hero is among its heroes, the
                // message is sent and the return keeps the target side from being checked as well.
                foreach (var hero in declaringFaction.Heroes)
                {
                    if (Hero.MainHero == hero)
                    {
                        // The player's chat name comes before the faction name, giving text shaped
                        // like "name's faction; A Has declared war on B".
                        Client.SendData(Client.ArgumentPrefix + 7 + Client.ArgumentSeparator +
                                        Client.UserName + "'s faction; " + declaringFaction.Name +
                                        " Has declared war on " +
                                        targetFaction.Name);

                        return;
                    }
                }

                // Otherwise the player's faction was the target, so the message names the attacker
                // as the side that declared war.
                foreach (var hero in targetFaction.Heroes)
                {
                    if (Hero.MainHero == hero)
                    {
                        Client.SendData(Client.ArgumentPrefix + 7 + Client.ArgumentSeparator +
                                        declaringFaction.Name + " Has declared war on " +
                                        Client.UserName + "'s faction; " + targetFaction.Name);
                    }
                }
            });
        }
    }
}
