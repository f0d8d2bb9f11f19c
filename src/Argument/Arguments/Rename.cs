/*
 * Changes the chat name by storing it in the JSON config file and in Client. When connected, it
 * also tells the server with code 0.
 */
using System.IO;
using System.Text;
using Newtonsoft.Json;
using SinglePlayerOnline.Configs;

// ReSharper disable StringLiteralTypo

namespace SinglePlayerOnline.Argument.Arguments
{
    public static class Rename
    {
        public static void Execute(string[] nameArguments)
        {
            var stringBuilder = new StringBuilder();

            // Every word equal to '/rename' is skipped and the rest are appended with no
            // separator, so '/rename Big Tom' gives 'BigTom'.
            foreach (var word in nameArguments)
            {
                if (word == "/rename")
                {
                    continue;
                }

                stringBuilder.Append(word);
            }

            // The config is read back from disk and rewritten, so its other settings, such as
            // disableNotifications, are kept.
            var content = File.ReadAllText(Client.modulePath + Client.ConfigName);

            var userConfigs = JsonConvert.DeserializeObject<User>(content);

            userConfigs.UserName = stringBuilder.ToString();

            Client.UserConfigs = userConfigs;

            Client.UserName = userConfigs.UserName;

            var json = JsonConvert.SerializeObject(userConfigs, Formatting.Indented);

            File.WriteAllText(Client.modulePath + Client.ConfigName, json);

            // The file is written before the connection check, so the new name is saved locally
            // even when offline.
            var renameCommandEncodedBytes = Encoding.UTF8.GetBytes(ArgumentHandler.ArgumentPrefix + 0 + "|+|" +
                                                                   stringBuilder);

            // Do not change! Prefix must be ::0 and separator must be |+| -> ::0|+|

            if (!Client.Connection.Connected)
            {
                return;
            }

            Client.NetworkStream.Write(renameCommandEncodedBytes, 0, renameCommandEncodedBytes.Length);

            Client.NetworkStream.Flush();
        }
    }
}
