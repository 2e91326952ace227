// Stands in for the game's TaleWorlds.Library assembly (Mount & Blade II: Bannerlord). It is not the game.
namespace TaleWorlds.Library
{
    public struct Color
    {
        internal readonly float Red;
        internal readonly float Green;
        internal readonly float Blue;
        internal readonly float Alpha;

        public Color(float red, float green, float blue, float alpha)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }
    }
}
