/*
 * Holds the single TCP connection to the chat server and the state other classes share.
 * ConnectToServer opens the connection, starts the receive thread and sends a handshake. SendData
 * either runs a slash command or writes raw text. ReceiveData loops on a background thread,
 * passing '|+|' lines to the server command handler and printing the rest. Other classes write to
 * NetworkStream directly and read UserName and UserConfigs from here.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SinglePlayerOnline.Argument;
using SinglePlayerOnline.Configs;
using SinglePlayerOnline.ServerCommand;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace SinglePlayerOnline
{
    internal static class Client
    {
        public const string modulePath = @"..\..\Modules\SinglePlayerOnline\";

        public const string ConfigName = "config105.json";

        private static string _version = "1.0.5";

        /// <summary>
        /// The host comes from the SINGLEPLAYERONLINE_IP environment variable and falls back to a
        /// fixed address when that variable is not set.
        /// </summary>
        private static readonly string Ip = Environment.GetEnvironmentVariable("SINGLEPLAYERONLINE_IP") ?? "203.0.113.10";

        private const int Port = 9924;
        /// <summary>
        /// Each read takes at most this many bytes, and each read is handled as one whole message.
        /// </summary>
        private const int ByteLimit = 1024;
        private static readonly string _platform = "Bannerlord";

        public static readonly string ArgumentPrefix = "::";

        public static readonly string ArgumentSeparator = "|+|";

        public static string UserName;

        public static User UserConfigs;
        public static TcpClient Connection = new TcpClient();
        public static NetworkStream NetworkStream;

        /// <summary>
        /// This thread is created once and started in ConnectToServer. A Thread can be started only
        /// once, so a second start throws.
        /// </summary>
        public static readonly Thread ReceiveThread = new Thread(ReceiveData)
        {
            Priority = ThreadPriority.Lowest
        };

        public static async void ConnectToServer()
        {
            try
            {
                UserName = UserConfigs.UserName;

                Connection.Connect(Ip, Port);
                NetworkStream = Connection.GetStream();
                ReceiveThread.Start();

                // The handshake sends the version (code 5), then the name (code 0), then the
                // platform (code 1), five seconds apart. None of these starts with '/', so
                // SendData writes each one as it is.
                SendData(ArgumentPrefix + 5 + ArgumentSeparator + _version);

                await Task.Delay(5000);

                SendData(ArgumentPrefix + 0 + ArgumentSeparator + UserName);

                await Task.Delay(5000);

                SendData(ArgumentPrefix + 1 + ArgumentSeparator + _platform);
            }
            catch
            {
                Chat.Print("Can't connect to server!!!");
            }

            if (Connection.Connected)
            {
                Chat.Print("Connected to server!");
                Chat.Print("Multi player Chat developed by your family friendly, lovely developer Sam Carter");
            }
        }

        public static void DisconnectFromServer()
        {
            // Sends the bare code 2 and blocks until it is written, so the stream is still open
            // for it.
            SendData(ArgumentPrefix + 2).Wait();
            NetworkStream.Dispose();
        }

        private static void ReceiveData()
        {
            try
            {
                while (Connection.Connected)
                {
                    var byteArray = new byte[ByteLimit];

                    var receivedBytes = NetworkStream.Read(byteArray, 0, byteArray.Length);

                    // A read of 0 bytes means the server closed the connection, which ends the loop
                    // as a failed read does.
                    if (receivedBytes == 0) throw new EndOfStreamException();

                    var decodedMessage = Encoding.UTF8.GetString(byteArray, 0, receivedBytes);

                    NetworkStream.Flush();

                    // Server commands are split on whitespace, so '|+| Money 500' gives '|+|',
                    // 'Money' and '500', and the amount is read at index 2.
                    if (decodedMessage.StartsWith("|+|"))
                    {
                        var commandArguments = decodedMessage.Split();
                        ServerCommandHandler.ExecuteCommand(commandArguments);
                        NetworkStream.Flush();
                    }
                    else if (decodedMessage.StartsWith("[EVENT]"))
                    {
                        // With notifications off an event message is skipped and receiving goes on.
                        if (UserConfigs.disableNotifications) continue;
                        Chat.Print(decodedMessage);
                    }
                    else
                    {
                        Chat.Print(decodedMessage);
                    }
                }
            }
            catch
            {
                // Any read or handling failure ends the receive loop, and nothing here restarts
                // it.
                Chat.Print("Connection lost to server!");
                NetworkStream.Dispose();
                NetworkStream.Close();
            }
        }

        public static Task SendData(string message)
        {
            // Runs on the thread pool and returns the Task. DisconnectFromServer waits for it,
            // while ConnectToServer, the chat box and the event listeners do not.
            return Task.Run(() =>
            {
                // When offline even a slash command is dropped, so for example /rename cannot run
                // through this path while disconnected.
                if (!Connection.Connected)
                    return;
                if (message == null || message == "")
                {
                    Chat.Print("Please provide a proper input!");
                }
                else if (message.StartsWith("/"))
                {
                    ArgumentHandler.CheckArgument(message);
                }
                else
                {
                    var encodedBytes = Encoding.UTF8.GetBytes(message);

                    NetworkStream.Write(encodedBytes, 0, encodedBytes.Length);

                    NetworkStream.Flush();
                }
            });
        }

        public static void WriteData()
        {
        }
    }
}
