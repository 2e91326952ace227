// Stands in for the game's TaleWorlds.Core assembly (Mount & Blade II: Bannerlord): the game, messages, crafting,
// items and equipment. It is not the game.
using System;
using System.Collections.Generic;
using Helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public abstract class GameType
    {
    }

    public interface IGameStarter
    {
    }

    public class Game
    {
        internal Game(GameType gameType)
        {
            GameType = gameType;
        }

        public GameType GameType { get; }
    }

    public static class InformationManager
    {
        // The game's message log is the console.
        public static void DisplayMessage(InformationMessage message)
        {
            Console.WriteLine(message.Information);
        }
    }

    public class InformationMessage
    {
        public InformationMessage(string information)
        {
            Information = information;
        }

        // The console log shows no colours.
        public InformationMessage(string information, Color color) : this(information)
        {
        }

        internal string Information { get; }
    }

    public class Crafting
    {
        private static readonly Random Random = new Random();
        private readonly CraftingTemplate _craftingTemplate;

        public Crafting(CraftingTemplate craftingTemplate, CultureObject culture)
        {
            _craftingTemplate = craftingTemplate;
            CurrentCulture = culture;
        }

        public WeaponDesign CurrentWeaponDesign { get; private set; }

        public string CraftedWeaponName { get; set; }

        public CultureObject CurrentCulture { get; }

        public void Init()
        {
            CurrentWeaponDesign = new WeaponDesign(_craftingTemplate, _craftingTemplate.StringId);
        }

        /// <summary>
        /// The stub's design has no pieces, so randomizing changes only its code and the name. Both
        /// come from the template's id and a number from 100000 to 999999, such as "sword_123456"
        /// and "sword 123456". The game randomizes the design's pieces instead.
        /// </summary>
        public void Randomize()
        {
            int design = Random.Next(100000, 1000000);
            CurrentWeaponDesign = new WeaponDesign(_craftingTemplate, _craftingTemplate.StringId + "_" + design);
            CraftedWeaponName = _craftingTemplate.StringId + " " + design;
        }

        public static void GenerateItem(WeaponDesign weaponDesign, string name, CultureObject culture, ref ItemObject itemObject, OverrideData overrideData)
        {
            WeaponComponentData baseWeapon = weaponDesign.Template.BaseWeapon;
            itemObject.StringId = weaponDesign.HashedCode;
            itemObject.Name = new TextObject(name);
            itemObject.WeaponDesign = weaponDesign;
            itemObject.Culture = culture;
            itemObject.ItemType = weaponDesign.Template.ItemType;
            // Stats are the template's base stats plus the overrides rather than being computed
            // from pieces as in the game. A base swing damage of 30 with an override of 5 gives
            // 35.
            itemObject.PrimaryWeapon = new WeaponComponentData(baseWeapon.SwingDamage + overrideData.SwingDamage, baseWeapon.SwingSpeed + overrideData.SwingSpeed,
                baseWeapon.ThrustDamage + overrideData.ThrustDamage, baseWeapon.ThrustSpeed + overrideData.ThrustSpeed, baseWeapon.Handling + overrideData.Handling);
            WeaponComponentData weapon = itemObject.PrimaryWeapon;
            // Value here is just the sum of the five stats, for example 35 + 80 + 20 + 85 + 90 =
            // 310, which is unlike the game's item value.
            itemObject.Value = weapon.SwingDamage + weapon.SwingSpeed + weapon.ThrustDamage + weapon.ThrustSpeed + weapon.Handling;
        }

        public static ItemObject CreateRandomCraftedItem(CultureObject culture)
        {
            Crafting crafting = new Crafting(CraftingTemplate.All.GetRandomElement(), culture);
            crafting.Init();
            crafting.Randomize();
            ItemObject itemObject = new ItemObject();
            GenerateItem(crafting.CurrentWeaponDesign, crafting.CraftedWeaponName, culture, ref itemObject, new OverrideData(0, 0, 0, 0, 0));
            return itemObject;
        }

        public class OverrideData
        {
            internal readonly int SwingSpeed;
            internal readonly int SwingDamage;
            internal readonly int ThrustSpeed;
            internal readonly int ThrustDamage;

            /// <summary>
            /// Weight is ignored in this stub, and handling is not taken here, unlike the game's
            /// override data, which also keeps the weight.
            /// </summary>
            public OverrideData(float weightOverriden, int swingSpeedOverriden, int swingDamageOverriden, int thrustSpeedOverriden, int thrustDamageOverriden)
            {
                SwingSpeed = swingSpeedOverriden;
                SwingDamage = swingDamageOverriden;
                ThrustSpeed = thrustSpeedOverriden;
                ThrustDamage = thrustDamageOverriden;
            }

            public int Handling { get; set; }
        }
    }

    public class CraftingTemplate
    {
        internal CraftingTemplate(string stringId, ItemObject.ItemTypeEnum itemType, int swingDamage, int swingSpeed, int thrustDamage, int thrustSpeed, int handling)
        {
            StringId = stringId;
            ItemType = itemType;
            BaseWeapon = new WeaponComponentData(swingDamage, swingSpeed, thrustDamage, thrustSpeed, handling);
        }

        public static IEnumerable<CraftingTemplate> All { get; internal set; } = new List<CraftingTemplate>();

        public string StringId { get; }

        internal ItemObject.ItemTypeEnum ItemType { get; }

        internal WeaponComponentData BaseWeapon { get; }
    }

    public class WeaponDesign
    {
        private string _hashedCode;

        internal WeaponDesign(CraftingTemplate template, string hashedCode)
        {
            Template = template;
            _hashedCode = hashedCode;
        }

        public CraftingTemplate Template { get; }

        public string HashedCode => _hashedCode;
    }

    public class WeaponComponentData
    {
        internal WeaponComponentData(int swingDamage, int swingSpeed, int thrustDamage, int thrustSpeed, int handling)
        {
            SwingDamage = swingDamage;
            SwingSpeed = swingSpeed;
            ThrustDamage = thrustDamage;
            ThrustSpeed = thrustSpeed;
            Handling = handling;
        }

        public int SwingDamage { get; }

        public int SwingSpeed { get; }

        public int ThrustDamage { get; }

        public int ThrustSpeed { get; }

        public int Handling { get; }
    }

    public class ItemObject : MBObjectBase
    {
        public enum ItemTypeEnum
        {
            OneHandedWeapon,
            TwoHandedWeapon,
            Polearm,
            Thrown,
            Shield
        }

        public TextObject Name { get; internal set; }

        public WeaponDesign WeaponDesign { get; internal set; }

        public CultureObject Culture { get; internal set; }

        public ItemTypeEnum ItemType { get; internal set; }

        public WeaponComponentData PrimaryWeapon { get; internal set; }

        internal int Value { get; set; }
    }

    public struct EquipmentElement
    {
        public EquipmentElement(ItemObject item)
        {
            Item = item;
        }

        public ItemObject Item { get; }

        public bool IsEmpty => Item == null;

        public int ItemValue => IsEmpty ? 0 : Item.Value;
    }

    public class Equipment
    {
        /// <summary>
        /// Only four slots exist here, so indexes 0 to 3 work and any higher index throws
        /// IndexOutOfRangeException. The game's equipment also has armour and mount slots.
        /// </summary>
        private readonly EquipmentElement[] _itemSlots = new EquipmentElement[4];

        public EquipmentElement this[int index]
        {
            get => _itemSlots[index];
            set => _itemSlots[index] = value;
        }
    }
}
