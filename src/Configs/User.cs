/*
 * Settings kept as JSON in the config file: chat name and notification switch.
 */
namespace SinglePlayerOnline.Configs
{
    internal class User
    {
        public string UserName = "User name";
        public bool disableNotifications = false;
    }
}
