/*
 * Adds a smithy to towns that have a smithy workshop, where the player pays gold to forge a new
 * weapon or to re-craft an equipped one with extra stats. AddForgeMenu builds a town → smithy →
 * forge or enhance menu tree once the session starts, and each option's consequence calls into the
 * forging or enhancing path. Forging checks gold through ProcessTransaction, rolls a tier, picks a
 * random crafting template and hands it to CreateItem. Enhancing rebuilds the chosen
 * battle-equipment slot's weapon from its own design under a tagged hashed code, then writes it
 * back into the slot. All state lives in game objects (hero gold and equipment, party roster,
 * MBObjectManager) and in MBTextManager variables that the menu texts read.
 */
using Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Overlay;
using TaleWorlds.Core;
using OverrideData = TaleWorlds.Core.Crafting.OverrideData;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Module = TaleWorlds.MountAndBlade.Module;
using TaleWorlds.Library;

namespace ForgeForMe
{
    /// <summary>
    /// Declares no fields, so every call reads the current hero, settlement and config afresh; the
    /// only cross-call state is the text variables that UpdateTextVariables and EnhanceWeapon write
    /// for the enhance menu to show.
    /// </summary>
    internal class ForgeForMeBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// The menus can only be added once the session is launched, because AddForgeMenu needs the
        /// CampaignGameStarter that event supplies.
        /// </summary>
        public override void RegisterEvents()
        {
            try
            {
                // The listener is non-serialized, so it is not stored in the save and has to be
                // added again on each load, which RegisterEvents does.
                CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, AddForgeMenu);
            }
            catch (Exception e)
            {
                // Any failure while subscribing is shown in game instead of being thrown; the
                // null-conditional adds nothing when there is no inner exception.
                InformationManager.DisplayMessage(new InformationMessage(e.Message + e.InnerException?.Message));
            }
        }

        /// <summary>
        /// Saves and loads nothing; enhanced and forged items persist only through the game's own
        /// item and equipment data.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }

        /// <summary>
        /// Builds three menus: forge_main_menu, reached from the town menu, leads to the forge menu
        /// and the enhance menu, and each of those has a Leave option back to forge_main_menu.
        /// Every option pairs a condition lambda, which sets the option's leave type and returns
        /// whether it is shown, with a consequence lambda run when it is picked.
        /// </summary>
        private void AddForgeMenu(CampaignGameStarter campaignGameStarter)
        {
            // Add game menu option from town menu to forge menu
            campaignGameStarter.AddGameMenuOption("town", "forge_menu", "{=forge_menu}Enter Smithy Menu", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Craft;
                // The entry from the town menu appears only when the current settlement has a
                // workshop whose type id is smithy; every option inside the smithy menus returns
                // true and is always shown.
                return SettlementHasSmithy();
            }, (MenuCallbackArgs args) =>
            {
                // Switching menus runs the target menu's init callback, so UpdateTextVariables
                // refreshes the equipment text each time a smithy menu opens.
                GameMenu.SwitchToMenu("forge_main_menu");
            }, false, 4);

            // Add forge menu
            campaignGameStarter.AddGameMenu("forge_main_menu", "{=forge_main_menu}Smithy Main Menu", (MenuCallbackArgs args) => UpdateTextVariables(), GameOverlays.MenuOverlayType.SettlementWithBoth);

            // Add Forge Option to Smithy Menu
            campaignGameStarter.AddGameMenuOption("forge_main_menu", "forge_main_menu_forge", "{=forge_main_menu_forge}Enter Forge Menu", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Craft;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                GameMenu.SwitchToMenu("forge_main_menu_forge_menu");
            }, false, 4);

            // Add Forge Menu
            campaignGameStarter.AddGameMenu("forge_main_menu_forge_menu", "{=forge_main_menu_forge_menu}Forge Menu", (MenuCallbackArgs args) => UpdateTextVariables(), GameOverlays.MenuOverlayType.SettlementWithBoth);

            // Add Enhance Option to Smithy Menu
            campaignGameStarter.AddGameMenuOption("forge_main_menu", "forge_main_menu_enhance", "{=forge_main_menu_enhance}Enter Enhance Menu", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Craft;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                // The enhance menu's text is assembled once, when AddForgeMenu runs, so it shows
                // the EnhancementCostMultiplier read at that moment; its {Player_Equipment} and
                // {Player_Equipment_Enhanced} placeholders are filled by UpdateTextVariables and
                // EnhanceWeapon.
                GameMenu.SwitchToMenu("forge_main_menu_enhance_menu");
            }, false, 4);

            // Add Enhance Menu
            campaignGameStarter.AddGameMenu("forge_main_menu_enhance_menu", "{=forge_main_menu_enhance_menu}Enhance Menu\n{=forge_main_menu_enhance_menu_description}Enhancement Cost: Weapon Value * " + SubModule.Config.EnhancementCostMultiplier.ToString() + "\n{Player_Equipment}\n{Player_Equipment_Enhanced}", (MenuCallbackArgs args) => UpdateTextVariables(), GameOverlays.MenuOverlayType.SettlementWithBoth);

            // Leave the forge menu
            campaignGameStarter.AddGameMenuOption("forge_main_menu", "forge_main_menu_leave", "{=forge_main_menu_leave}Leave", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Leave;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                // Leaving the smithy menu returns to the town menu.
                GameMenu.SwitchToMenu("town");
            }, false, -1);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_main_menu_leave", "{=forge_main_menu_leave}Leave", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Leave;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                GameMenu.SwitchToMenu("forge_main_menu");
            }, false, -1);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge0", "{=forge_menu_forge_random}Forge Random Weapon", (MenuCallbackArgs args) =>
           {
               args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
               return true;
           }, (MenuCallbackArgs args) =>
            {
                // Random forging uses its own price and skips the tier roll; it goes through
                // ForgeRandomWeapon, not ProcessingForge.
                ForgeRandomWeapon(SubModule.Config.ForgeRandomCost);
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge1", "{=forge_menu_forge_one_handed_sword}Forge One Handed Sword", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                // The second argument must equal the StringId of at least one CraftingTemplate,
                // since GetRandomCraftingTemplate filters the template list on it.
                ProcessingForge(SubModule.Config.ForgeOneHandedSwordCost, "OneHandedSword");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge2", "{=forge_menu_forge_one_handed_axe}Forge One Handed Axe", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeOneHandedAxeCost, "OneHandedAxe");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge3", "{=forge_menu_forge_one_handed_mace}Forge One Handed Mace", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeMaceCost, "Mace");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge4", "{=forge_menu_forge_dagger}Forge Dagger", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeDaggerCost, "Dagger");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge5", "{=forge_menu_forge_two_handed_sword}Forge Two Handed Sword", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeTwoHandedSwordCost, "TwoHandedSword");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge6", "{=forge_menu_forge_two_handed_axe}Forge Two Handed Axe", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeTwoHandedAxeCost, "TwoHandedAxe");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge7", "{=forge_menu_forge_two_handed_mace}Forge Two Handed Mace", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeTwoHandedMaceCost, "TwoHandedMace");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge8", "{=forge_menu_forge_two_handed_polearm}Forge Two Handed Polearm", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeTwoHandedPolearmCost, "TwoHandedPolearm");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge9", "{=forge_menu_forge_pike}Forge Pike", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgePikeCost, "Pike");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge10", "{=forge_menu_forge_throwing_knife}Forge Throwing Knife", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeThrowingKnifeCost, "ThrowingKnife");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge11", "{=forge_menu_forge_throwing_axe}Forge Throwing Axe", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeThrowingAxeCost, "ThrowingAxe");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_forge_menu", "forge_menu_forge12", "{=forge_menu_forge_javelin}Forge Javelin", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                ProcessingForge(SubModule.Config.ForgeJavelinCost, "Javelin");
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_enhance_menu", "forge_main_menu_leave", "{=forge_main_menu_leave}Leave", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Leave;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                // Leaving the enhance menu returns to the smithy menu, not the town.
                GameMenu.SwitchToMenu("forge_main_menu");
            }, false, -1);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_enhance_menu", "forge_main_menu_enhance_first_slot", "{=forge_main_menu_enhance_first_slot}Enhance the First Slot Weapon", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                // Slot numbers are zero-based indexes into the list from GetPlayerEquipment; index
                // 0 is the entry shown as "1" in the equipment list.
                EnhancingWeapon(0);
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_enhance_menu", "forge_main_menu_enhance_second_slot", "{=forge_main_menu_enhance_second_slot}Enhance the Second Slot Weapon", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                EnhancingWeapon(1);
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_enhance_menu", "forge_main_menu_enhance_third_slot", "{=forge_main_menu_enhance_third_slot}Enhance the Third Slot Weapon", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                EnhancingWeapon(2);
            }, false, 4);

            campaignGameStarter.AddGameMenuOption("forge_main_menu_enhance_menu", "forge_main_menu_enhance_forth_slot", "{=forge_main_menu_enhance_forth_slot}Enhance the Forth Slot Weapon", (MenuCallbackArgs args) =>
            {
                args.optionLeaveType = GameMenuOption.LeaveType.Recruit;
                return true;
            }, (MenuCallbackArgs args) =>
            {
                // Index 3 is the last valid slot, because GetPlayerEquipment returns only indexes
                // 0 to 3.
                EnhancingWeapon(3);
            }, false, 4);
        }
        /// <summary>
        /// Refreshes the text variables read by the smithy menus; called from each menu's init and
        /// again after every enhancement attempt so the listed costs match the current equipment.
        /// </summary>
        private void UpdateTextVariables()
        {
            MBTextManager.SetTextVariable("Player_Equipment", this.DisplayPlayerEquipment());
            MBTextManager.SetTextVariable("Player_Equipment_Name", this.DisplayPlayerEquipmentName());
        }

        /// <summary>
        /// Builds one line per slot in the form "position : name Cost value", with positions
        /// counted from 1 to match the slot menu options.
        /// </summary>
        private string DisplayPlayerEquipment()
        {
            string playerEquipment = "";
            List<EquipmentElement> playerEquipmentList = GetPlayerEquipment();
            int equipmentPos = 1;
            TextObject text = new TextObject("{=forge_main_menu_enhance_menu_cost}Cost");
            foreach (EquipmentElement equipmentElement in playerEquipmentList)
            {
                if (!equipmentElement.IsEmpty)
                {
                    // The cost is the element's ItemValue times EnhancementCostMultiplier, the
                    // same product EnhancingWeapon charges; for example ItemValue 1200 and
                    // multiplier 2 show and charge 2400.
                    playerEquipment += equipmentPos + " : " + equipmentElement.Item.Name + " " + text + " " + (equipmentElement.ItemValue * SubModule.Config.EnhancementCostMultiplier) + "\n";
                }
                else
                {
                    // An empty slot still gets a numbered line, so line N always refers to slot N.
                    playerEquipment += equipmentPos + " : " + "\n";

                }
                equipmentPos++;
            }
            return playerEquipment;
        }
        /// <summary>
        /// Same numbering as DisplayPlayerEquipment but with names only and no cost.
        /// </summary>
        private string DisplayPlayerEquipmentName()
        {
            string playerEquipment = "";
            List<EquipmentElement> playerEquipmentList = GetPlayerEquipment();
            int equipmentPos = 1;
            foreach (EquipmentElement equipmentElement in playerEquipmentList)
            {
                if (!equipmentElement.IsEmpty)
                {
                    playerEquipment += equipmentPos + " : " + equipmentElement.Item.Name + "\n";
                }
                else
                {
                    playerEquipment += equipmentPos + " : " + "\n";

                }
                equipmentPos++;
            }
            return playerEquipment;
        }

        /// <summary>
        /// Builds the stat report shown after an enhancement, listing for five primary-weapon stats
        /// the new value minus the old one.
        /// </summary>
        private string DisplayEnhancedData(ItemObject oldItem, ItemObject newItem)
        {
            TextObject text = new TextObject("{=forge_main_menu_enhance_menu_new_stat_title}New Stat of Weapon");
            string result = text + "\n";

            // sd
            int difference = Compare(newItem.PrimaryWeapon.SwingDamage, oldItem.PrimaryWeapon.SwingDamage);
            // For example a new swing damage of 38 against an old 35 gives 3; a negative number
            // means the stat dropped.
            text = new TextObject("{=forge_main_menu_enhance_menu_new_stat_sd}Swing Damage");
            result = result + text + ": " + difference + "\n";
            // ss
            difference = Compare(newItem.PrimaryWeapon.SwingSpeed, oldItem.PrimaryWeapon.SwingSpeed);
            text = new TextObject("{=forge_main_menu_enhance_menu_new_stat_ss}Swing Speed");
            result = result + text + ": " + difference + "\n";
            // td
            difference = Compare(newItem.PrimaryWeapon.ThrustDamage, oldItem.PrimaryWeapon.ThrustDamage);
            text = new TextObject("{=forge_main_menu_enhance_menu_new_stat_td}Thrust Damage");
            result = result + text + ": " + difference + "\n";
            // ts
            difference = Compare(newItem.PrimaryWeapon.ThrustSpeed, oldItem.PrimaryWeapon.ThrustSpeed);
            text = new TextObject("{=forge_main_menu_enhance_menu_new_stat_ts}Thrust Speed");
            result = result + text + ": " + difference + "\n";
            // h
            difference = Compare(newItem.PrimaryWeapon.Handling, oldItem.PrimaryWeapon.Handling);
            text = new TextObject("{=forge_main_menu_enhance_menu_new_stat_h}Handing");
            result = result + text + ": " + difference;

            return result;
        }
        /// <summary>
        /// Enhances the weapon in the given slot: validates it, charges ItemValue times
        /// EnhancementCostMultiplier, rebuilds the item with extra stats, puts it back in the same
        /// slot and refreshes the menu text.
        /// </summary>
        private void EnhancingWeapon(int slot)
        {
            List<EquipmentElement> playerEquipmentList = GetPlayerEquipment();
            // The stat bonus is drawn before the slot is checked, using the enhancement range and
            // cap, so a draw also happens for an empty or invalid slot.
            OverrideData overrideData = RaiseItemStat(SubModule.Config.EnhancementStatRange, SubModule.Config.EnhancementStatSumCap);

            // CheckValidWeapon itself shows the message for an empty or non-weapon slot, so
            // nothing more is done here in that case except the final text refresh.
            if (CheckValidWeapon(playerEquipmentList[slot]))
            {
                // Gold is taken before the item is built; ProcessTransaction shows the
                // not-enough-gold message when it returns false.
                if (ProcessTransaction(playerEquipmentList[slot].ItemValue * SubModule.Config.EnhancementCostMultiplier))
                {
                    try
                    {
                        // EnhanceWeapon must run before ReplaceOriginWeapon, because it reads the
                        // slot's current item to build the new one and sets the comparison text
                        // from it.
                        ItemObject itemObject = EnhanceWeapon(playerEquipmentList[slot], overrideData);
                        ReplaceOriginWeapon(itemObject, slot);
                    }
                    catch (Exception e)
                    {
                        // The error is rethrown with the inner exception appended, so the success
                        // message below is not shown.
                        throw new Exception("Enhancing Weapon Error: " + e.Message + e.InnerException);
                    }
                    TextObject result = new TextObject("{=forge_main_menu_enhance_success}The weapon of this slot is enhanced");
                    InformationManager.DisplayMessage(new InformationMessage(result.ToString()));
                }
                else
                {
                    // Clears the comparison text so an earlier enhancement's stats are not shown
                    // after a failed payment.
                    MBTextManager.SetTextVariable("Player_Equipment_Enhanced", "");
                }
            }

            // Runs on every path, so the cost list reflects the new item's value after a
            // successful enhancement.
            UpdateTextVariables();
        }
        /// <summary>
        /// Re-crafts the slot's item from its own weapon design under a hashed code ending in
        /// _forge_enhanced, applies the stat bonus through CreateItem and sets the comparison text;
        /// returns the new item without placing it anywhere.
        /// </summary>
        private ItemObject EnhanceWeapon(EquipmentElement e, OverrideData overrideData)
        {

            // This design object is the one whose private hashed code is rewritten below, and its
            // hashed code becomes the lookup id of the new item in MBObjectManager.
            WeaponDesign design = e.Item.WeaponDesign;
            // slot weapon
            RemoveDuplicatedEnhancedWeapon(design);

            // origin weapon
            design = ReduceHashedCode(design, "_forge_enhanced");

            // add hashcode that present it is forge's enhanced weapon.
            design = AddHashedCode(design, "_forge_enhanced");

            Crafting crafting;
            if (e.Item.Culture == null)
            {
                // Items without a culture use the culture of the current settlement, which
                // requires the player to be in a settlement.
                crafting = new Crafting(design.Template, CurrentSettlementCulture());

            }
            else
            {
                crafting = new Crafting(design.Template, e.Item.Culture);

            }
            // The new item keeps the old item's display name.
            crafting.CraftedWeaponName = e.Item.Name.ToString();
            // Sets CurrentWeaponDesign through reflection so that CreateItem generates from the
            // tagged design rather than whatever the Crafting constructor chose.
            PropertyInfo property = (PropertyInfo)GetInstanceProperty(crafting, "CurrentWeaponDesign");
            property.SetValue(crafting, design);
            // CreateItem registers the result under the design's hashed code, which is why any
            // earlier enhanced item with that code is unregistered first.
            ItemObject enhancedItem = CreateItem(crafting, overrideData);

            // The old item is still the slot's item here, so the report compares the enhanced
            // weapon with the one it replaces.
            MBTextManager.SetTextVariable("Player_Equipment_Enhanced", DisplayEnhancedData(e.Item, enhancedItem));

            return enhancedItem;

        }
        /// <summary>
        /// A design counts as enhanced when its hashed code contains _forge_enhanced anywhere,
        /// which AddHashedCode guarantees after each enhancement.
        /// </summary>
        private bool IsEnhancedWeapon(WeaponDesign weaponDesign)
        {
            if (weaponDesign.HashedCode.Contains("_forge_enhanced"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Frees the hashed-code id of an already enhanced weapon so re-enhancing it can register
        /// the new item under the same id.
        /// </summary>
        private void RemoveDuplicatedEnhancedWeapon(WeaponDesign weaponDesign)
        {
            if (IsEnhancedWeapon(weaponDesign))
            {
                // The hashed code is used as the object id here, matching the id RegisterItem
                // checks when adding items.
                ItemObject unRegisterItem = MBObjectManager.Instance.GetObject<ItemObject>(weaponDesign.HashedCode);
                if (unRegisterItem != null)
                {
                    UnRegisterItem(unRegisterItem);
                }
            }
        }
        /// <summary>
        /// Appends the suffix only when absent, e.g. abc becomes abc_forge_enhanced while
        /// abc_forge_enhanced stays as it is, so repeated enhancements never stack the tag.
        /// </summary>
        private WeaponDesign AddHashedCode(WeaponDesign weaponDesign, string str)
        {
            if (!weaponDesign.HashedCode.Contains(str))
            {
                string newHashedCode = weaponDesign.HashedCode + str;
                // HashedCode is read through the property but written straight into the private
                // _hashedCode field via reflection, changing the design object passed in.
                FieldInfo field = (FieldInfo)GetInstanceField(weaponDesign, "_hashedCode");
                field.SetValue(weaponDesign, newHashedCode);
            }
            return weaponDesign;
        }
        /// <summary>
        /// Removes every occurrence of the suffix, e.g. abc_forge_enhanced becomes abc; a code
        /// without it is returned unchanged.
        /// </summary>
        private WeaponDesign ReduceHashedCode(WeaponDesign weaponDesign, string str)
        {
            if (weaponDesign.HashedCode.Contains(str))
            {
                string newHashedCode = weaponDesign.HashedCode.Replace(str, "");
                FieldInfo field = (FieldInfo)GetInstanceField(weaponDesign, "_hashedCode");
                field.SetValue(weaponDesign, newHashedCode);
            }
            return weaponDesign;
        }


        /// <summary>
        /// Shows the empty-slot message as a side effect whenever it returns true.
        /// </summary>
        private bool IsEmpty(EquipmentElement e)
        {
            if (e.IsEmpty)
            {
                TextObject textObject = new TextObject("{=forge_main_menu_enhance_empty_slot}This slot is empty slot");
                InformationManager.DisplayMessage(new InformationMessage(textObject.ToString()));
                return true;
            }
            return false;
        }
        /// <summary>
        /// Accepts only items whose ItemType name is OneHandedWeapon, TwoHandedWeapon, Polearm or
        /// Thrown; any other type, such as bows or shields, returns false.
        /// </summary>
        private bool IsValidWeapon(EquipmentElement e)
        {
            bool isEligible = false;

            // Requires e.Item to be non-null; CheckValidWeapon tests IsEmpty first so an empty
            // slot never reaches here.
            switch (e.Item.ItemType.ToString())
            {
                case "OneHandedWeapon":
                    isEligible = true;
                    break;
                case "TwoHandedWeapon":
                    isEligible = true;
                    break;
                case "Polearm":
                    isEligible = true;
                    break;
                case "Thrown":
                    isEligible = true;
                    break;
            }
            return isEligible;
        }
        /// <summary>
        /// The order matters: the emptiness check guards the Item access in IsValidWeapon, and
        /// exactly one message is shown for an empty or non-weapon slot.
        /// </summary>
        private bool CheckValidWeapon(EquipmentElement e)
        {
            if (IsEmpty(e))
            {
                return false;
            }
            else if (IsValidWeapon(e))
            {
                return true;
            }
            TextObject textObject = new TextObject("{=forge_main_menu_enhance_invalid_slot}The weapon of this slot is invalid");
            InformationManager.DisplayMessage(new InformationMessage(textObject.ToString()));
            return false;
        }
        /// <summary>
        /// Reads the first four entries, indexes 0 to 3, of the main hero's battle equipment; both
        /// the display and the slot options depend on this fixed count of four.
        /// </summary>
        private List<EquipmentElement> GetPlayerEquipment()
        {
            Equipment playerEquipment = Hero.MainHero.BattleEquipment;
            List<EquipmentElement> playerEquipmentList = new List<EquipmentElement>();
            for (int i = 0; i < 4; i++)
            {

                playerEquipmentList.Add(playerEquipment[i]);
            }
            return playerEquipmentList;
        }

        /// <summary>
        /// Writes the new item into the slot of the hero's battle equipment, then assigns that
        /// equipment back through the BattleEquipment property via reflection.
        /// </summary>
        private void ReplaceOriginWeapon(ItemObject itemObject, int slot)
        {
            Hero player = Hero.MainHero;
            Equipment equipment = Hero.MainHero.BattleEquipment;
            // The slot index must be 0 to 3, as passed by the enhance menu options.
            equipment[slot] = new EquipmentElement(itemObject);

            PropertyInfo property = (PropertyInfo)GetInstanceProperty(player, "BattleEquipment");
            property.SetValue(player, equipment);
        }
        /// <summary>
        /// Charges the given price and, if it was paid, forges a weapon of the given template id at
        /// a randomly rolled tier; nothing happens besides the gold message when the player cannot
        /// pay.
        /// </summary>
        private void ProcessingForge(int amount, string weaponStringId)
        {

            // 처리 로직
            if (ProcessTransaction(amount))
            {
                try
                {
                    // The roll happens only after payment, so gold is never taken without a tier
                    // being chosen.
                    DecideForgeWeaponTier(GetProbability(), weaponStringId);

                }
                catch (Exception e)
                {
                    // Wraps any forging failure with its message and inner exception; the gold has
                    // already been deducted at this point.
                    throw new Exception("Processing Forge Error: " + e.Message + e.InnerException);
                }
            }
        }
        /// <summary>
        /// With GetProbability returning 1 to 99, values 91 to 99 give master (9 of 99), 71 to 90
        /// high (20), 51 to 70 middle (20) and 1 to 50 basic (50).
        /// </summary>
        private void DecideForgeWeaponTier(int probability, string weaponStringId)
        {
            // 각 난이도별 점수에 따른 조건 분기
            if (probability > 90)
            {
                ForgeMasterWeapon(weaponStringId);
            }
            else if (probability > 70)
            {
                ForgeHighWeapon(weaponStringId);
            }
            else if (probability > 50)
            {
                ForgeMiddleWeapon(weaponStringId);
            }
            else if (probability > 0)
            {
                ForgeBasicWeapon(weaponStringId);
            }
        }
        /// <summary>
        /// Charges the price and adds one randomly crafted item of the settlement's culture to the
        /// party inventory, then names it in a message.
        /// </summary>
        private void ForgeRandomWeapon(int amount)
        {
            // 처리 로직
            if (ProcessTransaction(amount))
            {

                // This item comes from the game's random crafting, so no template id or stat draw
                // from RaiseItemStat is involved.
                ItemObject itemObject = Crafting.CreateRandomCraftedItem(CurrentSettlementCulture());
                // 아이템을 데이터 베이스에 저장, count: 너무 높게 올리면 너무 많은 행수를 차지할 수 있으니 높은 수치는 지양
                UpdateItemInBase(itemObject, new OverrideData(0, 0, 0, 0, 0));
                PartyBase.MainParty.ItemRoster.AddToCounts(itemObject, 1);

                TextObject text = new TextObject("{=forge_menu_forge_random_success}You get an weapon {Random_Weapon_Name}");
                text.SetTextVariable("Random_Weapon_Name", itemObject.Name.ToString());
                InformationManager.DisplayMessage(new InformationMessage(text.ToString()));
            }

        }
        /// <summary>
        /// The four tier methods share the same steps and differ only in the stat range they read
        /// from config, the message key and the message colour.
        /// </summary>
        private void ForgeBasicWeapon(string weaponStringId)
        {
            // Basic tier draws each stat below ForgeBasicStatRange; all tiers share the same
            // ForgeStatSumCap.
            OverrideData overrideData = RaiseItemStat(SubModule.Config.ForgeBasicStatRange, SubModule.Config.ForgeStatSumCap);

            Crafting crafting = GetRandomCraftingTemplate(weaponStringId);
            ItemObject newItemObject = CreateItem(crafting, overrideData);
            PartyBase.MainParty.ItemRoster.AddToCounts(newItemObject, 1);

            TextObject text = new TextObject("{=forge_menu_forge_basic}You get an weapon {Weapon_Name}");
            text.SetTextVariable("Weapon_Name", newItemObject.Name.ToString());
            InformationManager.DisplayMessage(new InformationMessage(text.ToString()));
        }
        private void ForgeMiddleWeapon(string weaponStringId)
        {
            OverrideData overrideData = RaiseItemStat(SubModule.Config.ForgeMiddleStatRange, SubModule.Config.ForgeStatSumCap);
            Crafting crafting = GetRandomCraftingTemplate(weaponStringId);
            ItemObject newItemObject = CreateItem(crafting, overrideData);
            PartyBase.MainParty.ItemRoster.AddToCounts(newItemObject, 1);

            TextObject text = new TextObject("{=forge_menu_forge_middle}You get an middle tier weapon {Weapon_Name}");
            text.SetTextVariable("Weapon_Name", newItemObject.Name.ToString());
            InformationManager.DisplayMessage(new InformationMessage(text.ToString(), new Color(0, 0.6f, 0.3f, 1)));
        }
        private void ForgeHighWeapon(string weaponStringId)
        {
            // High tier uses ForgeHighStatRange, with the same shared cap as the other tiers.
            OverrideData overrideData = RaiseItemStat(SubModule.Config.ForgeHighStatRange, SubModule.Config.ForgeStatSumCap);
            Crafting crafting = GetRandomCraftingTemplate(weaponStringId);
            ItemObject newItemObject = CreateItem(crafting, overrideData);

            PartyBase.MainParty.ItemRoster.AddToCounts(newItemObject, 1);

            TextObject text = new TextObject("{=forge_menu_forge_high}You get an high tier weapon {Weapon_Name}");
            text.SetTextVariable("Weapon_Name", newItemObject.Name.ToString());
            InformationManager.DisplayMessage(new InformationMessage(text.ToString(), new Color(0, 0.7f, 0.5f, 1)));
        }
        private void ForgeMasterWeapon(string weaponStringId)
        {

            // Master tier uses ForgeMasterStatRange, with the same shared cap as the other tiers.
            OverrideData overrideData = RaiseItemStat(SubModule.Config.ForgeMasterStatRange, SubModule.Config.ForgeStatSumCap);

            Crafting crafting = GetRandomCraftingTemplate(weaponStringId);
            ItemObject newItemObject = CreateItem(crafting, overrideData);

            PartyBase.MainParty.ItemRoster.AddToCounts(newItemObject, 1);

            TextObject text = new TextObject("{=forge_menu_forge_master}You get an master weapon {Weapon_Name}");
            text.SetTextVariable("Weapon_Name", newItemObject.Name.ToString());
            InformationManager.DisplayMessage(new InformationMessage(text.ToString(), new Color(0, 0.8f, 0.7f, 1)));

        }

        /// <summary>
        /// Draws five random bonuses, each from 0 to upperLimit - 1, redrawing all five until their
        /// sum is at most statSumCap, and packs them into an OverrideData. upperLimit must not be
        /// negative, or Random.Next throws, and statSumCap must be at least zero, since a sum is
        /// never negative and a smaller cap would redraw forever.
        /// </summary>
        private OverrideData RaiseItemStat(int upperLimit, int statSumCap)
        {
            Random random = new Random();
            List<int> stats = new List<int>(5);
            bool keepSearching = true;
            while (keepSearching)
            {
                int sum = 0;
                for (int i = 0; i < 5; i++)
                {
                    // Random.Next(upperLimit) excludes upperLimit, so with upperLimit 5 each value
                    // is 0 to 4; with upperLimit 0 every value is 0.
                    stats.Add(random.Next(upperLimit));
                    sum += stats[i];
                }

                // With upperLimit 5 and cap 10, a draw of 4, 3, 2, 1, 0 (sum 10) is kept, while 4,
                // 4, 3, 1, 0 (sum 12) is discarded and drawn again.
                if (sum > statSumCap)
                {
                    // The list must be emptied before redrawing, since the loop reads stats[i] by
                    // position and would otherwise read the discarded values.
                    stats = new List<int>(5);
                }
                else
                {
                    keepSearching = false;

                }
            }
            // The first constructor argument is fixed at 0 and the first four draws fill the
            // remaining four positionally; the fifth draw is added to Handling separately.
            OverrideData overrideData = new OverrideData(0, stats[0], stats[1], stats[2], stats[3]);
            overrideData.Handling += stats[4];
            return overrideData;
        }

        /// <summary>
        /// Picks a random CraftingTemplate whose StringId equals the given id and builds a Crafting
        /// for it with the current settlement's culture, then initialises and randomises it.
        /// </summary>
        private Crafting GetRandomCraftingTemplate(string weaponStringId)
        {
            CraftingTemplate template = CraftingTemplate.All.Where(x => x.StringId == weaponStringId).GetRandomElement();
            Crafting crafting = new Crafting(template, CurrentSettlementCulture());
            crafting.Init();
            crafting.Randomize();
            return crafting;
        }
        /// <summary>
        /// Generates an item from the crafting's current design, name and culture with the given
        /// stat overrides, registers it under its design's hashed code and reports it through the
        /// crafted-item event.
        /// </summary>
        private ItemObject CreateItem(Crafting crafting, OverrideData overrideData)
        {
            ItemObject itemObject = new ItemObject();
            // GenerateItem fills the new ItemObject passed by ref, so the same object is
            // registered and returned.
            Crafting.GenerateItem(crafting.CurrentWeaponDesign, crafting.CraftedWeaponName, crafting.CurrentCulture, ref itemObject, overrideData);

            // Register Item in Forge
            RegisterItem(itemObject);
            // Save Item to Database
            UpdateItemInBase(itemObject, overrideData);

            return itemObject;
        }


        /// <summary>
        /// Registers the item only when no ItemObject is already stored under its design's hashed
        /// code; a second item with the same code is returned by CreateItem but not registered.
        /// </summary>
        private void RegisterItem(ItemObject newItem)
        {
            // check if there is item with same id
            ItemObject itemObjectInDB = MBObjectManager.Instance.GetObject<ItemObject>(newItem.WeaponDesign.HashedCode);
            if (itemObjectInDB == null)
            {
                MBObjectManager.Instance.RegisterObject<ItemObject>(newItem);
            }
        }

        /// <summary>
        /// Unregisters only when some ItemObject exists under the item's hashed code; the object
        /// removed is the one passed in.
        /// </summary>
        private void UnRegisterItem(ItemObject item)
        {
            ItemObject itemInDB = MBObjectManager.Instance.GetObject<ItemObject>(item.WeaponDesign.HashedCode);
            if (itemInDB != null)
            {
                MBObjectManager.Instance.UnregisterObject(item);
            }
        }

        /// <summary>
        /// Raises the game's crafted-item event for the item by calling the non-public instance
        /// method OnNewItemCrafted on the current campaign's CampaignEvents with the item and its
        /// overrides.
        /// </summary>
        private void UpdateItemInBase(ItemObject itemObject, OverrideData overrideData)
        {

            try
            {
                // If the method is not found, GetMethod returns null and the Invoke call fails;
                // that error is caught and rethrown with its message.
                typeof(CampaignEvents).GetMethod("OnNewItemCrafted", BindingFlags.Instance | BindingFlags.NonPublic)
                     .Invoke(Campaign.Current.CampaignEvents, new object[] { itemObject, overrideData });
            }
            catch (Exception e)
            {
                throw new Exception("SaveItemIntoBase Error: " + e.Message + e.InnerException?.Message);
            }

        }

        /// <summary>
        /// Deducts the amount and returns true when the hero has at least that much gold; otherwise
        /// shows the not-enough-gold message and returns false with the gold untouched.
        /// </summary>
        private bool ProcessTransaction(int amount)
        {
            bool isTransactionComplete = false;

            if (CheckGold(amount))
            {
                DeductGold(amount);
                isTransactionComplete = true;
            }
            else
            {
                string text = new TextObject("{=forge_menu_forge_insufficient_gold}You don't have enough gold").ToString();
                InformationManager.DisplayMessage(new InformationMessage(text));
            }

            return isTransactionComplete;
        }

        /// <summary>
        /// Holding exactly the price passes: with 500 gold and an amount of 500 the check succeeds
        /// and the hero is left with 0.
        /// </summary>
        private bool CheckGold(int amount)
        {
            // check if player is holding more than amount
            if (Hero.MainHero.Gold >= amount)
            {
                return true;
            }

            return false;

        }

        private void DeductGold(int amount)
        {
            Hero.MainHero.Gold -= amount;
        }

        private void AddGold(int amount)
        {
            Hero.MainHero.Gold += amount;
        }

        /// <summary>
        /// Needs the player to be in a settlement; Settlement.CurrentSettlement is dereferenced
        /// without a null check.
        /// </summary>
        private CultureObject CurrentSettlementCulture()
        {
            return Settlement.CurrentSettlement.Culture;
        }

        // Get the settlement that player currently stops by,
        // from settlement, get workshop and iterates through it. As a result, creates and returns an workshops.
        private List<Workshop> GetWorkshops(Settlement settlement)
        {
            // Assumes the settlement has a Town component; the smithy check is reached only from
            // the town menu.
            return settlement.GetComponent<Town>().Workshops.ToList();
        }

        // Judges if the settlement has smithy
        // from settlement, get workshop list and iterates through it.
        private bool SettlementHasSmithy()
        {
            Settlement currentSettlement = Settlement.CurrentSettlement;
            bool hasSmithy = false;
            // Outside a settlement there is nothing to inspect, so the smithy entry is hidden.
            if (currentSettlement == null)
            {
                return hasSmithy;
            }

            foreach (Workshop workshop in GetWorkshops(currentSettlement))
            {
                // Matching continues after the first smithy; the result is the same, true when any
                // workshop's type id is smithy.
                if (workshop.WorkshopType.StringId == "smithy")
                {
                    hasSmithy = true;
                }
            }

            return hasSmithy;
        }

        /// <summary>
        /// Looks up the property on the static type T, so the instance only fixes T; returns null
        /// when no property has that name, and the callers cast and use the result without
        /// checking.
        /// </summary>
        private static object GetInstanceProperty<T>(T instance, string propertyName)
        {
            const BindingFlags bindFlags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            return typeof(T).GetProperty(propertyName, bindFlags);
        }

        /// <summary>
        /// Field counterpart of GetInstanceProperty; the hashed-code helpers use it to reach the
        /// private _hashedCode field of WeaponDesign.
        /// </summary>
        private static object GetInstanceField<T>(T instance, string fieldName)
        {
            const BindingFlags bindFlags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
            return typeof(T).GetField(fieldName, bindFlags);
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so this returns 1 to 99, which
        /// DecideForgeWeaponTier splits into four tiers.
        /// </summary>
        private int GetProbability()
        {
            Random random = new Random();
            return random.Next(1, 100);
        }

        /// <summary>
        /// Returns the first value minus the second, so DisplayEnhancedData passes the new stat
        /// first to show a gain as positive.
        /// </summary>
        private int Compare(int v1, int v2)
        {
            return v1 - v2;
        }
    }

}
