using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TaleWorlds.CampaignSystem;
using TaleWorlds.MountAndBlade;

namespace SinglePlayerOnline.Tests
{
    /// <summary>
    /// A game started through Main in a temporary game folder, with the test's own server on
    /// 127.0.0.1:9924. Client keeps one connection per AppDomain, so a test that ends it runs in
    /// an AppDomain of its own.
    /// </summary>
    public class Session
    {
        public readonly StringWriter Shown = new StringWriter();
        public readonly MBSubModuleBase Main = new Main();
        public readonly List<string> Handshake = new List<string>();
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 9924);
        private TcpClient _server;

        public Session() : this(true, true, 3)
        {
        }

        internal Session(bool withConfig, bool withServer, int handshakeMessages)
        {
            // The same address that _listener binds to.
            Environment.SetEnvironmentVariable("SINGLEPLAYERONLINE_IP", "127.0.0.1");
            var game = Path.Combine(Path.GetTempPath(), "SinglePlayerOnline.Tests");
            Directory.CreateDirectory(Path.Combine(game, "Modules", "SinglePlayerOnline"));
            // This mirrors the launcher's layout, where Modules sits two levels above the working
            // directory.
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(game, "bin", "Win64_Shipping_Client")).FullName);
            // File.Delete does not throw when the file is missing. Every session starts from no
            // config, so withConfig false is a first start.
            File.Delete(Client.modulePath + Client.ConfigName);
            if (withConfig)
                WriteConfig(false);
            // Synchronized, because the test reads Shown while other threads may write to the
            // console.
            Console.SetOut(TextWriter.Synchronized(Shown));
            Hero.MainHero = new Hero("Tester") {Gold = 1000};

            // Started before Main so that the game's connection finds it. Without it nothing
            // listens on 9924.
            if (withServer)
                _listener.Start();
            Main.OnBeforeInitialModuleScreenSetAsRoot();
            // A message that never comes adds null after the timeout, so the loop always ends.
            while (Handshake.Count < handshakeMessages)
                Handshake.Add(Receive());
            Main.OnGameStart(null, null);
        }

        public static void WriteConfig(bool disableNotifications)
        {
            File.WriteAllText(Client.modulePath + Client.ConfigName,
                "{\"UserName\": \"Tester\", \"disableNotifications\": " + (disableNotifications ? "true" : "false") + "}");
        }

        /// <summary>One message from the game, "" when it closed the connection, null when none came in time.</summary>
        public string Receive(int seconds = 7)
        {
            // The first Receive accepts the game's connection and then stops listening. That frees
            // 9924 for the next Session.
            if (_server == null)
            {
                var accept = _listener.AcceptTcpClientAsync();
                if (!accept.Wait(seconds * 1000))
                    return null;
                _server = accept.Result;
                _listener.Stop();
            }

            // Poll takes microseconds: 7 s is 7,000,000. A closed connection also polls readable,
            // and then Read gives 0, so "".
            if (!_server.Client.Poll(seconds * 1000000, SelectMode.SelectRead))
                return null;
            var buffer = new byte[1024];
            // One read is one message of at most 1024 bytes.
            return Encoding.UTF8.GetString(buffer, 0, _server.GetStream().Read(buffer, 0, buffer.Length));
        }

        public void Send(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            _server.GetStream().Write(bytes, 0, bytes.Length);
            // The pause keeps two Sends in a row from being taken by one read as one message.
            Thread.Sleep(300);
        }

        public void Close()
        {
            _server.Close();
        }

        public bool Shows(string text)
        {
            return Eventually(() => Shown.ToString().Contains(text));
        }

        public static bool Eventually(Func<bool> condition)
        {
            // Up to 50 tries 100 ms apart, about 5 s, then one last check.
            for (var tries = 0; tries < 50 && !condition(); tries++)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>Runs a job in an AppDomain of its own, so with its own Client, and returns what it reports.</summary>
        public static string InOwnDomain(CrossAppDomainDelegate job)
        {
            // The same setup lets the new domain load the test assemblies.
            var domain = AppDomain.CreateDomain("game", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(job);
                // null when the job never called Report.
                return (string) domain.GetData("report");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static void Report(string text)
        {
            AppDomain.CurrentDomain.SetData("report", text);
        }
    }
}
