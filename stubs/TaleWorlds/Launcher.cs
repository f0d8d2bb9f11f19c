// Stand-in for the game's launcher: loads each module, starts a campaign, ticks every frame and
// turns typed lines into key presses, inquiry input, campaign events and quitting. Not the game.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds
{
    internal static class Launcher
    {
        private const float FrameSeconds = 1f / 60;

        private static void Main()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var modules = new List<MBSubModuleBase>();
            foreach (var moduleFolder in Directory.GetDirectories("../../Modules"))
            {
                var manifest = Path.Combine(moduleFolder, "SubModule.xml");
                if (!File.Exists(manifest))
                    continue;
                foreach (var subModule in XDocument.Load(manifest).Descendants("SubModule"))
                {
                    string Value(string name) => subModule.Element(name)?.Attribute("value")?.Value;
                    var assembly = Assembly.LoadFrom(Path.Combine(moduleFolder, "bin", "Win64_Shipping_Client",
                        Value("DLLName")));
                    modules.Add((MBSubModuleBase) Activator.CreateInstance(assembly.GetType(Value("SubModuleClassType"))));
                }
            }

            modules.ForEach(m => m.OnBeforeInitialModuleScreenSetAsRoot());

            Hero.MainHero = new Hero("Player") {Gold = 1000};
            var home = new Clan {Name = "Home", Heroes = new[] {Hero.MainHero}};
            modules.ForEach(m => m.OnGameStart(new Game(), null));

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string typed;
                while ((typed = Console.ReadLine()) != null)
                    lines.Add(typed);
                lines.CompleteAdding();
            }) {IsBackground = true}.Start();

            while (!lines.IsCompleted)
            {
                if (lines.TryTake(out var line))
                {
                    var words = line.Trim('[', ']').Split(' ');
                    if (line == "[F10]" || line == "[Enter]")
                        Input.Pressed = words[0];
                    else if (InformationManager.Inquiry != null && (line == "[Send]" || line == "[Cancel]"))
                        InformationManager.Click(line == "[Send]");
                    else if (InformationManager.Inquiry != null)
                        InformationManager.Type(line);
                    else if (words[0] == "married" && words.Length > 1)
                        CampaignEvents.HeroesMarried.Invoke(Hero.MainHero, new Hero(words[1]), true);
                    else if (words[0] == "tournament" && words.Length > 1)
                        CampaignEvents.TournamentWon.Invoke(Hero.MainHero.CharacterObject, new Town {Name = words[1]});
                    else if (line == "[wounded]")
                        CampaignEvents.HeroWounded.Invoke(Hero.MainHero);
                    else if (words[0] == "war" && words.Length > 2)
                        CampaignEvents.WarDeclared.Invoke(words.Skip(1).Take(2)
                            .Select(name => name == home.Name ? home : new Clan {Name = name}).ToArray<object>());
                    else if (line == "[quit]")
                        break;
                    else
                        Console.WriteLine("Nothing is open to type into.");
                }

                modules.ForEach(m => m.OnApplicationTick(FrameSeconds));
                Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds));
                Input.Pressed = null;
            }

            modules.ForEach(m => m.OnSubModuleUnloaded());
            Environment.Exit(0);
        }
    }
}
