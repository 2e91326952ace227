// Stands in for the game's TaleWorlds.MountAndBlade assembly (Mount & Blade II: Bannerlord), with the host's part
// that loads a module from its SubModule.xml and starts a campaign. It is not the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Overlay;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    public abstract class MBSubModuleBase
    {
        protected internal virtual void OnSubModuleLoad()
        {
        }

        protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
        }
    }

    public class Module
    {
        private static readonly List<MBSubModuleBase> SubModules = new List<MBSubModuleBase>();

        // Reads the module's SubModule.xml, loads each DLLName from the same folder, creates its
        // SubModuleClassType and calls its OnSubModuleLoad.
        internal static void LoadModule(string moduleFolder)
        {
            foreach (XElement subModule in XDocument.Load(Path.Combine(moduleFolder, "SubModule.xml")).Descendants("SubModule"))
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(moduleFolder, subModule.Element("DLLName").Attribute("value").Value));
                Type subModuleType = assembly.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value, true);
                MBSubModuleBase instance = (MBSubModuleBase)Activator.CreateInstance(subModuleType, true);
                instance.OnSubModuleLoad();
                SubModules.Add(instance);
            }
        }

        // Starts a campaign: the game's own "town" menu, each submodule's OnGameStart, each behaviour's
        // RegisterEvents, then the session launch.
        internal static void StartCampaign()
        {
            Campaign.Current = new Campaign();
            Game game = new Game(Campaign.Current);
            CampaignGameStarter starter = new CampaignGameStarter();
            starter.AddGameMenu("town", "{=town}Town", null, GameOverlays.MenuOverlayType.SettlementWithBoth);
            foreach (MBSubModuleBase subModule in SubModules)
            {
                subModule.OnGameStart(game, starter);
            }
            foreach (CampaignBehaviorBase behavior in starter.Behaviors)
            {
                behavior.RegisterEvents();
            }
            CampaignEvents.OnSessionLaunchedEvent.Invoke(starter);
        }
    }
}
