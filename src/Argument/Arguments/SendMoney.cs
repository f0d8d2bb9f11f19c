/*
 * Sends gold with '/sendmoney name amount'. The amount is checked against the main hero's gold,
 * taken off the hero and announced to the server as a code 8 message.
 */
using System.Text;
using TaleWorlds.CampaignSystem;

namespace SinglePlayerOnline.Argument.Arguments
{
    public static class SendMoney
    {
        public static void Execute(string[] arguments)
        {
            // Without a recipient or amount there is nothing to send.
            if (arguments.Length < 3)
            {
                Chat.Print("Please provide a proper input!");
                return;
            }

            // Do not change! Prefix must be ::8 and separator must be |+| -> ::8|+|{counter}|+|{username}|+|{goldamount}

            var text = "::8|+|2|+|" + arguments[1] + "|+|" + arguments[2];

            var encodedBytes = Encoding.UTF8.GetBytes(text);

            if (!Client.Connection.Connected)
            {
                return;
            }

            // Parsing comes after the connection check, so nothing is validated or deducted while
            // offline.
            var gold = int.Parse(arguments[2]);

            if (gold < 0)
            {
                Chat.Print("You can't send a negative amount of gold! Please don't be a dick :)");
            }
            else if (Hero.MainHero.Gold < gold)
            {
                Chat.Print("You don't have enough gold to send!");
            }
            else
            {
                // Gold is taken before the write, so '/sendmoney player1 300' with 1000 gold
                // leaves 700 and sends '::8|+|2|+|player1|+|300'.
                Hero.MainHero.ChangeHeroGold(-gold);

                Client.NetworkStream.Write(encodedBytes, 0, encodedBytes.Length);

                Client.NetworkStream.Flush();
            }
        }
    }
}
