/*
 * Tests the smithy's forge menu. Each test starts a fresh game with 10000 gold and an empty party
 * inventory, and the constructor enters the forge menu from town. Forging takes the configured
 * cost and adds one new weapon to the inventory. Choosing a type also fixes the crafting template
 * and raises the stats within a range set by the tier that the message names.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ForgeForMe.Tests
{
    public class ForgeTests : GameTest
    {
        public ForgeTests()
        {
            Choose("Enter Smithy Menu", "Enter Forge Menu");
        }

        private static ItemObject[] Inventory => PartyBase.MainParty.ItemRoster.Counts.Keys.ToArray();

        [Fact]
        public void ForgeRandomWeaponTakesItsCostAndGivesAWeapon()
        {
            Choose("Forge Random Weapon");
            Assert.Equal(10000 - SubModule.Config.ForgeRandomCost, Hero.MainHero.Gold);
            // The inventory starts empty, so the forged weapon must be its single entry.
            ItemObject item = Assert.Single(Inventory);
            Assert.Contains("You get an weapon " + item.Name, Messages);
        }

        [Fact]
        public void ForgeChosenTypeGivesThatTypeWithStatsRaisedWithinItsTier()
        {
            Choose("Forge Two Handed Polearm");
            Assert.Equal(10000 - SubModule.Config.ForgeTwoHandedPolearmCost, Hero.MainHero.Gold);
            ItemObject item = Assert.Single(Inventory);
            Assert.Equal("TwoHandedPolearm", item.WeaponDesign.Template.StringId);
            Assert.Equal(ItemObject.ItemTypeEnum.Polearm, item.ItemType);
            // The forged item is registered in the object manager under its design's HashedCode.
            Assert.Same(item, MBObjectManager.Instance.GetObject<ItemObject>(item.WeaponDesign.HashedCode));

            // The message may name a tier; when it names none, the basic stat range applies.
            Match message = Regex.Match(Messages, "You get an (middle tier |high tier |master )?weapon " + Regex.Escape(item.Name.ToString()));
            Assert.True(message.Success);
            string tier = message.Groups[1].Value;
            int range = tier == "master " ? SubModule.Config.ForgeMasterStatRange : tier == "high tier " ? SubModule.Config.ForgeHighStatRange
                : tier == "middle tier " ? SubModule.Config.ForgeMiddleStatRange : SubModule.Config.ForgeBasicStatRange;
            // Rises are measured from the template's base weapon. Each rise is between 0 and one
            // below the tier's range, and their total is at most ForgeStatSumCap.
            WeaponComponentData baseWeapon = item.WeaponDesign.Template.BaseWeapon;
            WeaponComponentData weapon = item.PrimaryWeapon;
            int[] rises = { weapon.SwingDamage - baseWeapon.SwingDamage, weapon.SwingSpeed - baseWeapon.SwingSpeed, weapon.ThrustDamage - baseWeapon.ThrustDamage,
                weapon.ThrustSpeed - baseWeapon.ThrustSpeed, weapon.Handling - baseWeapon.Handling };
            Assert.All(rises, rise => Assert.InRange(rise, 0, range - 1));
            Assert.True(rises.Sum() <= SubModule.Config.ForgeStatSumCap);
        }

        [Fact]
        public void TooLittleGoldTakesAndGivesNothing()
        {
            // The hero is one gold short of ForgeRandomCost, so no gold is taken and no weapon
            // appears.
            Hero.MainHero.Gold = SubModule.Config.ForgeRandomCost - 1;
            Choose("Forge Random Weapon");
            Assert.Contains("You don't have enough gold", Messages);
            Assert.Equal(SubModule.Config.ForgeRandomCost - 1, Hero.MainHero.Gold);
            Assert.Empty(Inventory);
        }
    }
}
