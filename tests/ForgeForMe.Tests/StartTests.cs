/*
 * Tests the module's startup. Every Config setting must equal the entry of the same name in
 * config.json. A config that does not parse must stop the load with a fixed message. Starting the
 * campaign must log its message and add the smithy option to the town menu. That option appears
 * only when the current settlement's town has a smithy, and each Leave in the smithy menus goes
 * back up one level.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using Module = TaleWorlds.MountAndBlade.Module;
using Xunit;

namespace ForgeForMe.Tests
{
    public class StartTests : GameTest
    {
        /// <summary>
        /// This is the folder LoadModule reads SubModule.xml from, so it holds the config the
        /// module loaded.
        /// </summary>
        private static readonly string ConfigFile = Path.Combine(AppContext.BaseDirectory, "config.json");

        [Fact]
        public void ModuleLoadReadsEverySettingFromConfigJson()
        {
            JObject json = JObject.Parse(File.ReadAllText(ConfigFile));
            foreach (PropertyInfo property in typeof(Config).GetProperties())
            {
                // Each Config property carries a JsonProperty name, and its value is compared as
                // an int with that key's value.
                string name = property.GetCustomAttribute<JsonPropertyAttribute>().PropertyName;
                Assert.Equal((int)json[name], property.GetValue(SubModule.Config));
            }
        }

        [Fact]
        public void ConfigThatIsNotJsonStopsTheLoad()
        {
            string config = File.ReadAllText(ConfigFile);
            try
            {
                // The JSON is cut off, and Assert.Throws requires the thrown type to be exactly
                // Exception.
                File.WriteAllText(ConfigFile, "{ \"forgeRandomCost\": ");
                Exception e = Assert.Throws<Exception>(() => Module.LoadModule(AppContext.BaseDirectory));
                Assert.Equal("Config Encounter Errors.", e.Message);
            }
            finally
            {
                // The original file is written back so that later tests, and any later load, read
                // the real settings.
                File.WriteAllText(ConfigFile, config);
            }
        }

        [Fact]
        public void CampaignStartShowsItsMessageAndAddsTheSmithyOptionToTown()
        {
            // OnGameStart's message reaches Messages because GameTest redirects the console before
            // it starts the game.
            Assert.Contains("Forge For Me OnGameStart", Messages);
            Assert.Equal("Town", GameMenu.Current.Text);
            Assert.Contains("Enter Smithy Menu", Offered);
        }

        [Fact]
        public void SmithyIsOfferedOnlyWhereTheTownHasOne()
        {
            // The smithy option is checked again each time the options are listed. A town with
            // only a brewery hides it, and so does having no settlement at all.
            Settlement.CurrentSettlement = new Settlement(new CultureObject(), new Town(new Workshop("brewery")));
            Assert.DoesNotContain("Enter Smithy Menu", Offered);
            Settlement.CurrentSettlement = null;
            Assert.DoesNotContain("Enter Smithy Menu", Offered);
        }

        [Fact]
        public void MenusLeadIntoTheSmithyAndBackToTown()
        {
            Choose("Enter Smithy Menu");
            Assert.Equal("Smithy Main Menu", GameMenu.Current.Text);
            Assert.Equal(new[] { "Enter Forge Menu", "Enter Enhance Menu", "Leave" }, Offered);
            Choose("Enter Forge Menu");
            Assert.Equal("Forge Menu", GameMenu.Current.Text);
            // Leave in the forge menu returns to the smithy main menu, and from there the enhance
            // menu can be entered.
            Choose("Leave", "Enter Enhance Menu");
            Assert.StartsWith("Enhance Menu", GameMenu.Current.Text);
            Choose("Leave");
            Assert.Equal("Smithy Main Menu", GameMenu.Current.Text);
            Choose("Leave");
            Assert.Equal("Town", GameMenu.Current.Text);
        }
    }
}
