// Stands in for the game's TaleWorlds.Localization assembly (Mount & Blade II: Bannerlord): texts with "{=id}"
// markers and "{NAME}" variables. It is not the game.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        private readonly string _value;
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>();

        public TextObject(string value)
        {
            _value = value;
        }

        public void SetTextVariable(string tag, string variable)
        {
            _attributes[tag] = variable;
        }

        // Drops each "{=id}" marker and fills each "{NAME}" from this text's variables, else from MBTextManager's.
        public override string ToString()
        {
            string text = Regex.Replace(_value, @"\{=[^}]*\}", "");
            return Regex.Replace(text, @"\{([^}]*)\}", match => _attributes.TryGetValue(match.Groups[1].Value, out string variable) ? variable : MBTextManager.GetTextVariable(match.Groups[1].Value));
        }
    }

    public static class MBTextManager
    {
        private static readonly Dictionary<string, string> TextVariables = new Dictionary<string, string>();

        public static void SetTextVariable(string tag, string variable)
        {
            TextVariables[tag] = variable;
        }

        internal static string GetTextVariable(string tag)
        {
            return TextVariables.TryGetValue(tag, out string variable) ? variable : "";
        }
    }
}
