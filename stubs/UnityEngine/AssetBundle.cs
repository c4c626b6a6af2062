// Stand-in for Unity's AssetBundle and Caching: a bundle is a set of named objects. How bytes become a bundle
// is set by CreateFromBytes (the bundle format is defined where bundles are served).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static Func<byte[], AssetBundle> CreateFromBytes = bytes => null;

        public readonly Dictionary<string, Object> objects = new Dictionary<string, Object>();
        public Object mainAsset { get; set; }

        public Object Load(string name) => objects.TryGetValue(name, out var o) ? o : null;
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in objects.Values) o.destroyed = true;
            objects.Clear();
            destroyed = true;
        }
    }

    public static class Caching
    {
        public static bool CleanCache() => true;
    }
}
