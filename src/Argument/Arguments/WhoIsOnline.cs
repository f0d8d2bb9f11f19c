/*
 * Asks the server who is online by writing the bare '::4' code, and does nothing when not
 * connected.
 */
using System.Text;

namespace SinglePlayerOnline.Argument.Arguments
{
    public static class WhoIsOnline
    {
        public static void Execute()
        {
            var encodedBytes = Encoding.UTF8.GetBytes("::4");

            if (!Client.Connection.Connected)
            {
                return;
            }

            Client.NetworkStream.Write(encodedBytes, 0, encodedBytes.Length);

            Client.NetworkStream.Flush();
        }
    }
}
