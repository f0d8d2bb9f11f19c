/*
 * Asks the server for the online player count by writing the bare '::3' code, and does nothing
 * when not connected.
 */
using System.Text;

namespace SinglePlayerOnline.Argument.Arguments
{
    public static class OnlineCount
    {
        public static void Execute()
        {
            var encodedBytes = Encoding.UTF8.GetBytes("::3");

            if (!Client.Connection.Connected)
            {
                return;
            }

            Client.NetworkStream.Write(encodedBytes, 0, encodedBytes.Length);

            Client.NetworkStream.Flush();
        }
    }
}
