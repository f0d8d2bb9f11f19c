/*
 * Acts as the module entry point that wires the chat into the game. Before the first menu screen
 * it loads or creates the user config and connects once. Each game start registers the event
 * notifications. Pressing F10 while connected opens a text box whose text goes to Client.SendData.
 * Unloading the module disconnects and stops the receive thread.
 */
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;
using SinglePlayerOnline.Configs;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;

namespace SinglePlayerOnline
{
    public class Main : MBSubModuleBase
    {
        /// <summary>
        /// Set only once a connect has been started, so later calls of the menu hook return at
        /// once.
        /// </summary>
        private static bool _isInitialized = false;
        private static TextInquiryData _chatInquiry;
        private static TextInquiryData _renameInquiry;
        /// <summary>
        /// Volatile because the Enter polling loop runs on a thread pool thread while the dialog
        /// callbacks clear the flag.
        /// </summary>
        private static volatile bool _continueChatLoop;

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();

            if (_isInitialized)
            {
                return;
            }

            // With no config file yet, the player is asked for a name first and the connect waits
            // for Send. The last argument enables Send only for a non-empty name.
            if (!File.Exists(Client.modulePath + Client.ConfigName))
            {
                _renameInquiry = new TextInquiryData("Online Chat: Rename",
                    "Select a name to be shown in the online chat.", true, true, "Send", "Cancel", s =>
                    {
                        // A fresh User keeps notifications on, since disableNotifications starts
                        // false.
                        var config = new User {UserName = s};

                        var json = JsonConvert.SerializeObject(config, Formatting.Indented);

                        File.WriteAllText(Client.modulePath + Client.ConfigName, json);

                        Client.UserConfigs = config;

                        Chat.Print("Connecting to server...");

                        Client.ConnectToServer();

                        _isInitialized = true;
                    }, () => { }, false,
                    s => s.Length > 0);
                InformationManager.ShowTextInquiry(_renameInquiry, false);
            }
            else
            {
                // An existing config is used as it is, so its saved name is the one sent in the
                // handshake.
                var content = File.ReadAllText(Client.modulePath + Client.ConfigName);

                var userConfigs = JsonConvert.DeserializeObject<User>(content);

                Client.UserConfigs = userConfigs;

                Chat.Print("Connecting to server...");

                Client.ConnectToServer();

                _isInitialized = true;
            }
        }

        protected override void OnSubModuleUnloaded()
        {
            base.OnSubModuleUnloaded();

            if (Client.Connection.Connected)
            {
                // Disconnecting first sends the leave code while the stream is still open; the
                // receive thread is aborted only afterwards.
                Client.DisconnectFromServer();
                Client.ReceiveThread.Abort();
            }
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);

            // A new EventNotifier is created and registered on every game start.
            var eventNotifier = new EventNotifier();

            eventNotifier.RegisterEvents();
        }

        protected override void OnApplicationTick(float dt)
        {
            base.OnApplicationTick(dt);

            if (Input.IsKeyPressed(InputKey.F10) && Client.Connection.Connected)
            {
                // Lets Enter send the typed text, which is copied into _chatInquiry.Text by the
                // validator below, until the chat box is sent or cancelled.
                _continueChatLoop = true;
                Task.Run(() =>
                {
                    while (_continueChatLoop)
                    {
                        if (Input.IsKeyPressed(InputKey.Enter))
                        {
                            // Enter does nothing while the copied text is empty, so the loop keeps
                            // polling.
                            if (_chatInquiry.Text.Length > 0)
                            {
                                _continueChatLoop = false;
                                Client.SendData(_chatInquiry.Text);
                                InformationManager.HideInquiry();
                            }
                        }
                    }
                });

                // Both Send and Cancel clear the loop flag so the background poll ends. Send
                // passes the text to SendData, where a leading '/' makes it a slash command.
                _chatInquiry = new TextInquiryData("Send A Message", "", true, true, "Send", "Cancel", s =>
                {
                    _continueChatLoop = false;
                    Client.SendData(s);
                }, () => _continueChatLoop = false, false,
                    s =>
                    {
                        _chatInquiry.Text = s;

                        return s.Length > 0;
                    });

                InformationManager.ShowTextInquiry(_chatInquiry, true);
            }
        }
    }
}
