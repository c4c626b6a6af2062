// Stand-in for Unity's Resources: nothing is in the Resources folders here. A component type gives a blank
// prefab carrying it (which an untyped load of that path then finds too); a texture, font, audio clip or text asset
// a blank one; a particle effect (missing art) a blank effect; anything else null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (prefabs.TryGetValue(key, out var found) && found != null) return found;
            // The prefab made at this path for a component type is the asset there: an untyped load gives its object.
            if (systemTypeInstance == typeof(Object) && prefabs.FirstOrDefault(p => p.Key.EndsWith(":" + path) && p.Value is Component).Value is Component prefab)
                return prefab.gameObject;
            Object made = null;
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                made = Engine.MakePrefab(systemTypeInstance);
            else if (systemTypeInstance == typeof(Texture) || systemTypeInstance == typeof(Texture2D))
                made = new Texture2D(1, 1);
            else if (systemTypeInstance == typeof(Font) || systemTypeInstance == typeof(AudioClip) || systemTypeInstance == typeof(TextAsset))
                made = (Object)Activator.CreateInstance(systemTypeInstance);
            else if (path.StartsWith("Particles/"))
                made = Engine.MakePrefab(typeof(ParticleSystem)).gameObject;
            if (made != null)
            {
                made.name = path.Substring(path.LastIndexOf('/') + 1);
                prefabs[key] = made;
            }
            return made;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
