/*
 * Tests the smithy's enhance menu. Each test gets a fresh game from GameTest, where the hero has
 * 10000 gold and four battle slots: two random crafted weapons, a round shield worth 150, and an
 * empty slot. The constructor then walks from the town menu into the enhance menu. Enhancing
 * charges the slot item's value times the configured multiplier, swaps in a new item and shows the
 * stat rises in the menu text. An empty slot, a non-weapon slot or an unaffordable slot only logs
 * a message.
 */
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.ObjectSystem;
using Xunit;

namespace ForgeForMe.Tests
{
    public class EnhanceTests : GameTest
    {
        public EnhanceTests()
        {
            Choose("Enter Smithy Menu", "Enter Enhance Menu");
        }

        private static EquipmentElement Slot(int index) => Hero.MainHero.BattleEquipment[index];

        [Fact]
        public void EnhanceMenuShowsTheCostAndTheFourSlots()
        {
            string text = GameMenu.Current.Text;
            Assert.Contains("Enhancement Cost: Weapon Value * 2\n", text);
            // Slot 3 holds the shield from StartGame, worth 150, so it costs 150 * 2 = 300; slot 4
            // is empty and lists neither a name nor a cost.
            Assert.Contains("1 : " + Slot(0).Item.Name + " Cost " + Slot(0).ItemValue * 2 + "\n2 : " + Slot(1).Item.Name + " Cost " + Slot(1).ItemValue * 2
                + "\n3 : Round Shield Cost 300\n4 : \n", text);
        }

        [Fact]
        public void EnhancingASlotWeaponPutsAnEnhancedCopyInItsPlace()
        {
            ItemObject weapon = Slot(0).Item;
            int cost = Slot(0).ItemValue * SubModule.Config.EnhancementCostMultiplier;
            Choose("Enhance the First Slot Weapon");

            ItemObject enhanced = Slot(0).Item;
            // The 10000 is the hero's starting gold from StartGame, so only the enhancement cost
            // has been taken.
            Assert.Equal(10000 - cost, Hero.MainHero.Gold);
            Assert.NotSame(weapon, enhanced);
            Assert.EndsWith("_forge_enhanced", enhanced.WeaponDesign.HashedCode);
            Assert.Contains("The weapon of this slot is enhanced", Messages);
            int[] rises = { enhanced.PrimaryWeapon.SwingDamage - weapon.PrimaryWeapon.SwingDamage, enhanced.PrimaryWeapon.SwingSpeed - weapon.PrimaryWeapon.SwingSpeed,
                enhanced.PrimaryWeapon.ThrustDamage - weapon.PrimaryWeapon.ThrustDamage, enhanced.PrimaryWeapon.ThrustSpeed - weapon.PrimaryWeapon.ThrustSpeed,
                enhanced.PrimaryWeapon.Handling - weapon.PrimaryWeapon.Handling };
            // Each of the five stat rises lies between 0 and one below EnhancementStatRange, and
            // together they stay within EnhancementStatSumCap.
            Assert.All(rises, rise => Assert.InRange(rise, 0, SubModule.Config.EnhancementStatRange - 1));
            Assert.True(rises.Sum() <= SubModule.Config.EnhancementStatSumCap);
            Assert.EndsWith("New Stat of Weapon\nSwing Damage: " + rises[0] + "\nSwing Speed: " + rises[1] + "\nThrust Damage: " + rises[2]
                + "\nThrust Speed: " + rises[3] + "\nHanding: " + rises[4], GameMenu.Current.Text);

            // A second enhancement replaces the enhanced copy as well, and the object manager now
            // returns the newest item under the first copy's HashedCode.
            Choose("Enhance the First Slot Weapon");
            Assert.NotSame(enhanced, Slot(0).Item);
            Assert.Same(Slot(0).Item, MBObjectManager.Instance.GetObject<ItemObject>(enhanced.WeaponDesign.HashedCode));
        }

        [Fact]
        public void EmptyInvalidOrUnaffordableSlotIsNotEnhancedAndTakesNoGold()
        {
            Choose("Enhance the Forth Slot Weapon");
            Assert.Contains("This slot is empty slot", Messages);
            // The shield is not an empty slot but it is no weapon, so it counts as invalid;
            // neither attempt costs any gold.
            Choose("Enhance the Third Slot Weapon");
            Assert.Contains("The weapon of this slot is invalid", Messages);
            Assert.Equal(10000, Hero.MainHero.Gold);

            ItemObject weapon = Slot(0).Item;
            // The hero is one gold short of the cost, so the enhancement is refused and both the
            // weapon and the gold stay as they were.
            Hero.MainHero.Gold = Slot(0).ItemValue * SubModule.Config.EnhancementCostMultiplier - 1;
            Choose("Enhance the First Slot Weapon");
            Assert.Contains("You don't have enough gold", Messages);
            Assert.Same(weapon, Slot(0).Item);
            Assert.Equal(Slot(0).ItemValue * SubModule.Config.EnhancementCostMultiplier - 1, Hero.MainHero.Gold);
        }
    }
}
