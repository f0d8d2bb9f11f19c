using System.Threading;
using System.Threading.Tasks;
using TaleWorlds.CampaignSystem;

namespace SinglePlayerOnline.ServerCommand.Commands
{
    /// <summary>
    /// Holds a gold offer open for 15 seconds, waiting for the player to accept it.
    /// </summary>
    public static class ReceiveMoney
    {
        public static bool AcceptedMoney = false;

        private static bool continueLoop = true;

        /// <summary>
        /// Numbers the offers, so an earlier offer's loop and timer stop once a later one comes.
        /// </summary>
        private static volatile int offerNumber;

        public static void Execute(string[] args)
        {
            // Needs a third element that reads as a non-negative whole number; anything else is
            // ignored.
            if (args.Length < 3 || !int.TryParse(args[2], out var moneyToAdd) || moneyToAdd < 0)
            {
                return;
            }

            // Every new offer resets both flags and takes the next number, so a later offer
            // replaces an earlier one that is still pending.
            AcceptedMoney = false;
            continueLoop = true;
            var thisOffer = ++offerNumber;

            Task.Run(() =>
            {
                while (continueLoop && thisOffer == offerNumber)
                {
                    if (!AcceptedMoney)
                    {
                        continue;
                    }

                    // The loop stops before the gold is added, so one acceptance adds the amount
                    // only once.
                    continueLoop = false;
                    Hero.MainHero.ChangeHeroGold(moneyToAdd);
                    AcceptedMoney = false;
                }
            });

            var thread = new Thread(WaitForAccept)
            {
                Priority = ThreadPriority.Lowest
            };
            thread.Start(thisOffer);
        }

        /// <summary>
        /// After 15 seconds the wait stops, and an offer not yet accepted is dropped; a later
        /// offer keeps its own 15 seconds.
        /// </summary>
        private static async void WaitForAccept(object offer)
        {
            await Task.Delay(15000);
            if ((int) offer == offerNumber) continueLoop = false;
        }
    }
}
