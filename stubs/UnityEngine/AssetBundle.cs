// Stand-in for Unity's AssetBundle and Caching: a bundle is a set of named objects. The stand-in's bundle bytes
// are a zip archive whose entries are the bundle's assets, named by the entry name without its extension:
// .png and .jpg entries load as a Texture2D, every other entry as a TextAsset of its UTF-8 text. The first
// entry is the main asset (the game reads it as its AssetBundleMetaData JSON). Bytes that are no zip give null.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static Func<byte[], AssetBundle> CreateFromBytes = FromZip;

        static AssetBundle FromZip(byte[] bytes)
        {
            ZipArchive zip;
            try { zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read); }
            catch (InvalidDataException) { return null; }
            var bundle = new AssetBundle();
            using (zip)
                foreach (var entry in zip.Entries)
                {
                    string extension = Path.GetExtension(entry.FullName).ToLowerInvariant();
                    string name = entry.FullName.Substring(0, entry.FullName.Length - extension.Length);
                    Object asset;
                    if (extension == ".png" || extension == ".jpg")
                        asset = new Texture2D(1, 1);
                    else
                        using (var reader = new StreamReader(entry.Open()))
                            asset = new TextAsset { text = reader.ReadToEnd() };
                    asset.name = name;
                    bundle.objects[name] = asset;
                    if (bundle.mainAsset == null) bundle.mainAsset = asset;
                }
            return bundle;
        }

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
