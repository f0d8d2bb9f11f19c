// Stand-in for the game engine: only the members the module calls, doing the game's part in
// plain console form. Not the engine.
using System;
using System.Collections.Generic;
using TaleWorlds.Library;

namespace TaleWorlds.Library
{
    public struct Color
    {
        /// <summary>
        /// The components are dropped here, unlike the engine's Color, which keeps them.
        /// </summary>
        public Color(float red, float green, float blue, float alpha = 1f)
        {
        }
    }
}

namespace TaleWorlds.Core
{
    public class Game
    {
    }

    public interface IGameStarter
    {
    }

    public class InformationMessage
    {
        public readonly string Information;

        public InformationMessage(string information, Color color)
        {
            Information = information;
        }
    }

    public class TextInquiryData
    {
        public readonly string TitleText, AffirmativeText, NegativeText;
        public readonly Action<string> AffirmativeAction;
        public readonly Action NegativeAction;
        public readonly Func<string, bool> TextCondition;
        public string Text;

        public TextInquiryData(string titleText, string text, bool isAffirmativeOptionShown,
            bool isNegativeOptionShown, string affirmativeText, string negativeText,
            Action<string> affirmativeAction, Action negativeAction, bool shouldInputBeObfuscated = false,
            Func<string, bool> textCondition = null)
        {
            TitleText = titleText;
            Text = text;
            AffirmativeText = affirmativeText;
            NegativeText = negativeText;
            AffirmativeAction = affirmativeAction;
            NegativeAction = negativeAction;
            TextCondition = textCondition ?? (s => true);
        }
    }

    public static class InformationManager
    {
        /// <summary>The text inquiry now open and what has been typed into it.</summary>
        internal static volatile TextInquiryData Inquiry;
        internal static string Typed = "";

        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }

        public static void ShowTextInquiry(TextInquiryData data, bool pauseGameActiveState = false)
        {
            Typed = "";
            Inquiry = data;
            Console.WriteLine("[" + data.TitleText + "] " + data.Text + " (type, then [" +
                              data.AffirmativeText + "] or [" + data.NegativeText + "])");
        }

        /// <summary>Closes the open inquiry without running its actions.</summary>
        public static void HideInquiry()
        {
            Inquiry = null;
        }

        /// <summary>Types a line into the open inquiry, as the player's keys would.</summary>
        internal static void Type(string text)
        {
            Typed = text;
            Inquiry.TextCondition(text);
        }

        /// <summary>Clicks a button of the open inquiry; Send only while its condition accepts the text.</summary>
        internal static void Click(bool affirmative)
        {
            var inquiry = Inquiry;
            if (affirmative && !inquiry.TextCondition(Typed))
            {
                Console.WriteLine(inquiry.AffirmativeText + " is disabled.");
                return;
            }

            Inquiry = null;
            if (affirmative)
                inquiry.AffirmativeAction(Typed);
            else
                inquiry.NegativeAction();
        }
    }
}

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        Enter,
        F10
    }

    public static class Input
    {
        /// <summary>The key held down during this frame, if any.</summary>
        internal static volatile string Pressed;

        public static bool IsKeyPressed(InputKey key)
        {
            return Pressed == key.ToString();
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnBeforeInitialModuleScreenSetAsRoot()
        {
        }

        protected internal virtual void OnSubModuleUnloaded()
        {
        }

        protected internal virtual void OnGameStart(TaleWorlds.Core.Game game,
            TaleWorlds.Core.IGameStarter gameStarterObject)
        {
        }

        protected internal virtual void OnApplicationTick(float dt)
        {
        }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class Hero
    {
        public static Hero MainHero;

        public readonly string Name;
        public readonly CharacterObject CharacterObject = new CharacterObject();
        public int Gold;

        public Hero(string name)
        {
            Name = name;
        }

        public void ChangeHeroGold(int changeAmount)
        {
            Gold += changeAmount;
            Console.WriteLine(Name + "'s gold: " + Gold);
        }
    }

    public class CharacterObject
    {
        public bool IsPlayerCharacter => Hero.MainHero != null && Hero.MainHero.CharacterObject == this;
    }

    public class Town
    {
        public string Name;
    }

    public interface IFaction
    {
        string Name { get; }
        IEnumerable<Hero> Heroes { get; }
    }

    public class Clan : IFaction
    {
        public string Name { get; set; }
        public IEnumerable<Hero> Heroes { get; set; } = new List<Hero>();
    }

    /// <summary>A campaign event: listeners added by the module, called when the event happens.</summary>
    public class MbEvent<TAction> where TAction : Delegate
    {
        private readonly List<TAction> _listeners = new List<TAction>();

        /// <summary>
        /// The owner is ignored here, unlike the game, which keeps it so listeners can later be
        /// removed by owner.
        /// </summary>
        public void AddNonSerializedListener(object owner, TAction action)
        {
            _listeners.Add(action);
        }

        public void Invoke(params object[] args)
        {
            foreach (var listener in _listeners)
                listener.DynamicInvoke(args);
        }
    }

    public static class CampaignEvents
    {
        public static readonly MbEvent<Action<Hero, Hero, bool>> HeroesMarried = new MbEvent<Action<Hero, Hero, bool>>();
        public static readonly MbEvent<Action<CharacterObject, Town>> TournamentWon = new MbEvent<Action<CharacterObject, Town>>();
        public static readonly MbEvent<Action<Hero>> HeroWounded = new MbEvent<Action<Hero>>();
        public static readonly MbEvent<Action<IFaction, IFaction>> WarDeclared = new MbEvent<Action<IFaction, IFaction>>();
    }
}
