// Stands in for the game's TaleWorlds.ObjectSystem assembly (Mount & Blade II: Bannerlord): the object manager
// that registers and finds objects by id. It is not the game.
using System.Collections.Generic;

namespace TaleWorlds.ObjectSystem
{
    public class MBObjectBase
    {
        internal string StringId { get; set; }
    }

    public class MBObjectManager
    {
        private readonly Dictionary<string, MBObjectBase> _objects = new Dictionary<string, MBObjectBase>();

        public static MBObjectManager Instance { get; } = new MBObjectManager();

        public T GetObject<T>(string objectName) where T : MBObjectBase
        {
            return _objects.TryGetValue(objectName, out MBObjectBase registered) ? registered as T : null;
        }

        public void RegisterObject<T>(T obj) where T : MBObjectBase
        {
            _objects[obj.StringId] = obj;
        }

        public void UnregisterObject(MBObjectBase obj)
        {
            _objects.Remove(obj.StringId);
        }
    }
}
