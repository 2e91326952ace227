/*
 * Holds the mod's tunable numbers as a plain data object that Newtonsoft.Json fills from JSON, or
 * writes to it. Each property is matched by the camelCase key in its JsonProperty attribute. The
 * class has only integer properties and no logic, so any key missing from the JSON leaves its
 * property at the int default of zero.
 */
using Newtonsoft.Json;

namespace ForgeForMe
{
    internal class Config
    {
        /// <summary>
        /// The JSON key comes from the attribute string, not the C# name, so renaming the property
        /// keeps existing config files working but editing the string breaks them.
        /// </summary>
        [JsonProperty("forgeRandomCost")]
        public int ForgeRandomCost { get; set; }

        [JsonProperty("forgeOneHandedSwordCost")]
        public int ForgeOneHandedSwordCost { get; set; }

        [JsonProperty("forgeTwoHandedSwordCost")]
        public int ForgeTwoHandedSwordCost { get; set; }

        [JsonProperty("forgeDaggerCost")]
        public int ForgeDaggerCost { get; set; }

        [JsonProperty("forgeThrowingKnifeCost")]
        public int ForgeThrowingKnifeCost { get; set; }

        [JsonProperty("forgeOneHandedAxeCost")]
        public int ForgeOneHandedAxeCost { get; set; }

        [JsonProperty("forgeTwoHandedAxeCost")]
        public int ForgeTwoHandedAxeCost { get; set; }

        [JsonProperty("forgeThrowingAxeCost")]
        public int ForgeThrowingAxeCost { get; set; }

        [JsonProperty("forgeTwoHandedPolearmCost")]
        public int ForgeTwoHandedPolearmCost { get; set; }

        [JsonProperty("forgePikeCost")]
        public int ForgePikeCost { get; set; }

        [JsonProperty("forgeJavelinCost")]
        public int ForgeJavelinCost { get; set; }

        [JsonProperty("forgeMaceCost")]
        public int ForgeMaceCost { get; set; }

        [JsonProperty("forgeTwoHandedMaceCost")]
        public int ForgeTwoHandedMaceCost { get; set; }

        [JsonProperty("forgeBasicStatRange")]
        public int ForgeBasicStatRange { get; set; }

        [JsonProperty("forgeMiddleStatRange")]
        public int ForgeMiddleStatRange { get; set; }

        [JsonProperty("forgeHighStatRange")]
        public int ForgeHighStatRange { get; set; }

        [JsonProperty("forgeMasterStatRange")]
        public int ForgeMasterStatRange { get; set; }

        [JsonProperty("forgeStatSumCap")]
        public int ForgeStatSumCap { get; set; }

        /// <summary>
        /// This is typed as int, so only whole-number multipliers can be held.
        /// </summary>
        [JsonProperty("enhancementCostMultiplier")]
        public int EnhancementCostMultiplier { get; set; }

        [JsonProperty("enhancementStatRange")]
        public int EnhancementStatRange { get; set; }

        [JsonProperty("enhancementStatSumCap")]
        public int EnhancementStatSumCap { get; set; }
    }
}
