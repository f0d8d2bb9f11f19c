/*
 * Dispatches split server command lines. Only a second word of 'Money' does anything, and it hands
 * all the words to ReceiveMoney.
 */
using SinglePlayerOnline.ServerCommand.Commands;
using TaleWorlds.CampaignSystem;

namespace SinglePlayerOnline.ServerCommand
{
    public static class ServerCommandHandler
    {
        public static void ExecuteCommand(string[] arguments)
        {
            if (arguments.Length > 1 && arguments[1] == "Money")
                ReceiveMoney.Execute(arguments);
        }
    }
}
