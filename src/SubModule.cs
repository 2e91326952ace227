/*
 * Reads a JSON config from next to the mod's assembly when the module loads and exposes it through
 * a static property. When a campaign game starts, it registers the forging behavior. If the file
 * is absent, Config stays unset, and a parse error is rethrown as a generic exception.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.CampaignSystem;

namespace ForgeForMe
{
    class SubModule : MBSubModuleBase
    {
        public static Config Config { get; private set; }

        /// <summary>
        /// Resolved once from the executing assembly's location, so config.json must sit in the
        /// same directory as the DLL.
        /// </summary>
        private static readonly string ConfigFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "config.json");

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();
            SubModule.LoadConfig();
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            InformationManager.DisplayMessage(new InformationMessage("Forge For Me OnGameStart"));
            if (game.GameType is Campaign)
            {
                // The cast relies on the campaign check above.
                CampaignGameStarter campaignGameStarter = (CampaignGameStarter)gameStarterObject;
                campaignGameStarter.AddBehavior(new ForgeForMeBehavior());
            }
        }

        private static void LoadConfig()
        {
            // A missing file leaves Config unchanged, which is null on first load.
            if (File.Exists(ConfigFilePath))
            {
                try
                {
                    Config = JsonConvert.DeserializeObject<Config>(File.ReadAllText(ConfigFilePath));
                }
                catch
                {
                    throw new Exception("Config Encounter Errors.");
                }
            }
        }
    }
}
