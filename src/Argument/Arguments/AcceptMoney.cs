/*
 * Sets the flag that a pending incoming gold offer polls before paying out.
 */
using SinglePlayerOnline.ServerCommand.Commands;

namespace SinglePlayerOnline.Argument.Arguments
{
    internal static class AcceptMoney
    {
        internal static void Execute()
        {
            ReceiveMoney.AcceptedMoney = true;
        }
    }
}
