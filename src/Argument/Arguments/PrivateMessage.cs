/*
 * Builds a private message from '/pm name words...', shows the wire text in the local chat and
 * writes it to the server.
 */
using System.Text;

namespace SinglePlayerOnline.Argument.Arguments
{
    public static class PrivateMessage
    {
        public static void Execute(string[] args)
        {
            // Without a recipient there is nothing to send.
            if (args.Length < 2)
            {
                Chat.Print("Please provide a proper input!");
                return;
            }

            var stringBuilder = new StringBuilder();

            // Starts at index 2 because index 0 is '/pm' and index 1 the recipient. The rest are
            // rejoined with single spaces, so '/pm player1 hi there' sends '::6|+|player1|+|hi
            // there'.
            for (var i = 2; i < args.Length; i++)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(' ');
                }

                stringBuilder.Append(args[i]);
            }

            // Do not change! Prefix must be ::6 and separator must be |+| -> ::6|+|{username}|+|{message}

            var text = "::6|+|" + args[1] + "|+|" + stringBuilder;

            Chat.Print(text);

            var encodedBytes = Encoding.UTF8.GetBytes(text);

            if (!Client.Connection.Connected)
            {
                return;
            }

            Client.NetworkStream.Write(encodedBytes, 0, encodedBytes.Length);

            Client.NetworkStream.Flush();
        }
    }
}
