/*
 * Shows a message in the game's on-screen message log, always in one fixed colour.
 */
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace SinglePlayerOnline
{
    public static class Chat
    {
        private static readonly Color ChatColor = new Color(228, 3, 85, 1);

        public static void Print(string message)
        {
            InformationManager.DisplayMessage(new InformationMessage(message, ChatColor));
        }
    }
}
