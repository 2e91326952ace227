// Stands in for the game's TaleWorlds.CampaignSystem assembly (Mount & Blade II: Bannerlord): the campaign, its
// events, the main hero and party, the current settlement and the game menus that the host runs. It is not the game.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Overlay;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public class Campaign : GameType
    {
        internal readonly Dictionary<string, GameMenu> GameMenus = new Dictionary<string, GameMenu>();

        public static Campaign Current { get; internal set; }

        public CampaignEvents CampaignEvents { get; } = new CampaignEvents();
    }

    public class MbEvent<T>
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();

        public void AddNonSerializedListener(object owner, Action<T> action)
        {
            _listeners.Add(action);
        }

        internal void Invoke(T t)
        {
            foreach (Action<T> listener in _listeners)
            {
                listener(t);
            }
        }
    }

    public class CampaignEvents
    {
        private readonly MbEvent<CampaignGameStarter> _onSessionLaunchedEvent = new MbEvent<CampaignGameStarter>();
        private readonly Dictionary<ItemObject, Crafting.OverrideData> _craftedItems = new Dictionary<ItemObject, Crafting.OverrideData>();

        public static MbEvent<CampaignGameStarter> OnSessionLaunchedEvent => Campaign.Current.CampaignEvents._onSessionLaunchedEvent;

        // The campaign keeps each crafted item with its override data.
        internal void OnNewItemCrafted(ItemObject itemObject, Crafting.OverrideData overrideData)
        {
            _craftedItems[itemObject] = overrideData;
        }
    }

    public interface IDataStore
    {
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public class CampaignGameStarter : IGameStarter
    {
        internal readonly List<CampaignBehaviorBase> Behaviors = new List<CampaignBehaviorBase>();

        public void AddBehavior(CampaignBehaviorBase campaignBehavior)
        {
            Behaviors.Add(campaignBehavior);
        }

        public void AddGameMenu(string menuId, string menuText, Action<MenuCallbackArgs> initDelegate, GameOverlays.MenuOverlayType overlay)
        {
            // The overlay argument is ignored, so the menu shows no settlement overlay as it would
            // in the game.
            Campaign.Current.GameMenus[menuId] = new GameMenu(menuText, initDelegate);
        }

        public void AddGameMenuOption(string menuId, string optionId, string optionText, Func<MenuCallbackArgs, bool> condition, Action<MenuCallbackArgs> consequence, bool isLeave, int index)
        {
            // The optionId, isLeave and index arguments are ignored, so options are appended in
            // call order. The game places an option by its index and marks leave options.
            Campaign.Current.GameMenus[menuId].Options.Add(new GameMenuOption(optionText, condition, consequence));
        }
    }

    public class Hero
    {
        internal Hero(int gold, Equipment battleEquipment)
        {
            Gold = gold;
            BattleEquipment = battleEquipment;
        }

        public static Hero MainHero { get; internal set; }

        public int Gold { get; set; }

        public Equipment BattleEquipment { get; private set; }
    }

    public class PartyBase
    {
        public static PartyBase MainParty { get; internal set; }

        public ItemRoster ItemRoster { get; } = new ItemRoster();
    }

    public class ItemRoster
    {
        internal readonly Dictionary<ItemObject, int> Counts = new Dictionary<ItemObject, int>();

        public void AddToCounts(ItemObject item, int number)
        {
            Counts.TryGetValue(item, out int count);
            Counts[item] = count + number;
        }
    }

    public class CultureObject
    {
    }

    public class Settlement
    {
        private readonly object[] _components;

        internal Settlement(CultureObject culture, params object[] components)
        {
            Culture = culture;
            _components = components;
        }

        public static Settlement CurrentSettlement { get; internal set; }

        public CultureObject Culture { get; }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }
    }

    public class Town
    {
        internal Town(params Workshop[] workshops)
        {
            Workshops = workshops;
        }

        public Workshop[] Workshops { get; }
    }

    public class Workshop
    {
        internal Workshop(string workshopTypeId)
        {
            WorkshopType = new WorkshopType(workshopTypeId);
        }

        public WorkshopType WorkshopType { get; }
    }

    public class WorkshopType
    {
        internal WorkshopType(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; }
    }
}

namespace TaleWorlds.CampaignSystem.GameMenus
{
    public class MenuCallbackArgs
    {
        public GameMenuOption.LeaveType optionLeaveType;
    }

    // The host runs the current menu: its text, the options whose condition holds, and the chosen option's consequence.
    public class GameMenu
    {
        private readonly string _text;
        private readonly Action<MenuCallbackArgs> _init;
        internal readonly List<GameMenuOption> Options = new List<GameMenuOption>();

        internal GameMenu(string text, Action<MenuCallbackArgs> init)
        {
            _text = text;
            _init = init;
        }

        internal static GameMenu Current { get; private set; }

        internal string Text => new TextObject(_text).ToString();

        /// <summary>
        /// Each condition gets a fresh MenuCallbackArgs that is then dropped, so an optionLeaveType
        /// the condition sets has no effect here. In the game, that value picks the option's icon.
        /// </summary>
        internal List<GameMenuOption> OfferedOptions => Options.Where(option => option.Condition(new MenuCallbackArgs())).ToList();

        public static void SwitchToMenu(string menuId)
        {
            Current = Campaign.Current.GameMenus[menuId];
            Current._init?.Invoke(new MenuCallbackArgs());
        }
    }

    public class GameMenuOption
    {
        private readonly string _text;
        private readonly Action<MenuCallbackArgs> _consequence;

        internal GameMenuOption(string text, Func<MenuCallbackArgs, bool> condition, Action<MenuCallbackArgs> consequence)
        {
            _text = text;
            Condition = condition;
            _consequence = consequence;
        }

        /// <summary>
        /// Only three of the game's many leave types are defined, so their numeric values differ
        /// from the game's.
        /// </summary>
        public enum LeaveType
        {
            Craft,
            Leave,
            Recruit
        }

        internal Func<MenuCallbackArgs, bool> Condition { get; }

        internal string Text => new TextObject(_text).ToString();

        internal void Choose()
        {
            _consequence(new MenuCallbackArgs());
        }
    }
}

namespace TaleWorlds.CampaignSystem.Overlay
{
    public static class GameOverlays
    {
        /// <summary>
        /// Only one of the game's overlay types is defined.
        /// </summary>
        public enum MenuOverlayType
        {
            SettlementWithBoth
        }
    }
}
