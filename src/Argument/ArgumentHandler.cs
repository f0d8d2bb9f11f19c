/*
 * Routes a slash command typed in chat to its handler by the first word. Input whose first word
 * matches none of the six command names is dropped without any effect.
 */
using SinglePlayerOnline.Argument.Arguments;

namespace SinglePlayerOnline.Argument
{
    public static class ArgumentHandler
    {
        public static readonly string ArgumentPrefix = "::";

        public static void CheckArgument(string input)
        {
            // Split with no arguments breaks on any whitespace, so '/pm player1 hi there' gives
            // four words and arguments[0] is '/pm'.
            var arguments = input.Split();

            if (arguments[0] == "/rename")
            {
                Rename.Execute(arguments);
            }
            else if (arguments[0] == "/onlinecount")
            {
                OnlineCount.Execute();
            }
            else if (arguments[0] == "/whoisonline")
            {
                WhoIsOnline.Execute();
            }
            else if (arguments[0] == "/pm")
            {
                PrivateMessage.Execute(arguments);
            }
            else if (arguments[0] == "/sendmoney")
            {
                SendMoney.Execute(arguments);
            }
            else if (arguments[0] == "/acceptmoney")
            {
                AcceptMoney.Execute();
            }
        }
    }
}
