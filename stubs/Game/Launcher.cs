// Stands in for the game (Mount & Blade II: Bannerlord) as a player starts it: sets up a small world, loads the
// ForgeForMe module from this folder, starts a campaign in the town menu and plays the menus from the console.
// It is not the game.
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace Launcher
{
    public static class GameLauncher
    {
        public static void Main()
        {
            Module.LoadModule(AppContext.BaseDirectory);
            StartGame();
            while (true)
            {
                Console.WriteLine();
                Console.WriteLine(GameMenu.Current.Text);
                Console.WriteLine("Gold: " + Hero.MainHero.Gold);
                Console.WriteLine("Inventory:");
                foreach (KeyValuePair<ItemObject, int> item in PartyBase.MainParty.ItemRoster.Counts)
                {
                    Console.WriteLine("  " + Describe(item.Key) + " x" + item.Value);
                }
                for (int i = 0; i < 4; i++)
                {
                    EquipmentElement slot = Hero.MainHero.BattleEquipment[i];
                    Console.WriteLine("Battle slot " + (i + 1) + ": " + (slot.IsEmpty ? "(empty)" : Describe(slot.Item)));
                }
                List<GameMenuOption> options = GameMenu.Current.OfferedOptions;
                for (int i = 0; i < options.Count; i++)
                {
                    Console.WriteLine((i + 1) + ". " + options[i].Text);
                }
                Console.Write("Choose a number, or q to quit: ");
                string input = Console.ReadLine();
                if (input == null || input.Trim() == "q")
                {
                    return;
                }
                if (int.TryParse(input, out int choice) && choice >= 1 && choice <= options.Count)
                {
                    options[choice - 1].Choose();
                }
            }
        }

        private static string Describe(ItemObject item)
        {
            WeaponComponentData weapon = item.PrimaryWeapon;
            return item.Name + (weapon == null ? "" : " (swing damage " + weapon.SwingDamage + ", swing speed " + weapon.SwingSpeed + ", thrust damage "
                + weapon.ThrustDamage + ", thrust speed " + weapon.ThrustSpeed + ", handling " + weapon.Handling + ")");
        }

        // A town with a culture and a smithy, the main hero with gold and four battle slots (two crafted weapons, a
        // shield, an empty slot), the party, and the twelve crafting templates; then a campaign in the town menu.
        public static void StartGame()
        {
            CultureObject culture = new CultureObject();
            Settlement.CurrentSettlement = new Settlement(culture, new Town(new Workshop("brewery"), new Workshop("smithy")));
            CraftingTemplate.All = new List<CraftingTemplate>
            {
                new CraftingTemplate("OneHandedSword", ItemObject.ItemTypeEnum.OneHandedWeapon, 30, 90, 22, 88, 85),
                new CraftingTemplate("OneHandedAxe", ItemObject.ItemTypeEnum.OneHandedWeapon, 36, 82, 0, 0, 78),
                new CraftingTemplate("Mace", ItemObject.ItemTypeEnum.OneHandedWeapon, 28, 84, 0, 0, 80),
                new CraftingTemplate("Dagger", ItemObject.ItemTypeEnum.OneHandedWeapon, 18, 100, 24, 100, 95),
                new CraftingTemplate("TwoHandedSword", ItemObject.ItemTypeEnum.TwoHandedWeapon, 48, 80, 30, 82, 70),
                new CraftingTemplate("TwoHandedAxe", ItemObject.ItemTypeEnum.TwoHandedWeapon, 55, 74, 0, 0, 65),
                new CraftingTemplate("TwoHandedMace", ItemObject.ItemTypeEnum.TwoHandedWeapon, 50, 72, 0, 0, 62),
                new CraftingTemplate("TwoHandedPolearm", ItemObject.ItemTypeEnum.Polearm, 42, 76, 32, 80, 68),
                new CraftingTemplate("Pike", ItemObject.ItemTypeEnum.Polearm, 0, 0, 38, 78, 60),
                new CraftingTemplate("ThrowingKnife", ItemObject.ItemTypeEnum.Thrown, 0, 0, 22, 96, 90),
                new CraftingTemplate("ThrowingAxe", ItemObject.ItemTypeEnum.Thrown, 30, 88, 0, 0, 80),
                new CraftingTemplate("Javelin", ItemObject.ItemTypeEnum.Thrown, 0, 0, 40, 86, 75)
            };
            Equipment battleEquipment = new Equipment();
            battleEquipment[0] = new EquipmentElement(Crafting.CreateRandomCraftedItem(culture));
            battleEquipment[1] = new EquipmentElement(Crafting.CreateRandomCraftedItem(culture));
            battleEquipment[2] = new EquipmentElement(new ItemObject { Name = new TextObject("Round Shield"), ItemType = ItemObject.ItemTypeEnum.Shield, Value = 150 });
            Hero.MainHero = new Hero(10000, battleEquipment);
            PartyBase.MainParty = new PartyBase();
            Module.StartCampaign();
            GameMenu.SwitchToMenu("town");
        }
    }
}
