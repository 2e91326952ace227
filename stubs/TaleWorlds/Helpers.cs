// Stands in for the game's Helpers namespace (Mount & Blade II: Bannerlord). It is not the game.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Helpers
{
    public static class Extensions
    {
        private static readonly Random Random = new Random();

        public static T GetRandomElement<T>(this IEnumerable<T> enumerable)
        {
            List<T> list = enumerable.ToList();
            return list.Count == 0 ? default(T) : list[Random.Next(list.Count)];
        }
    }
}
