// Stand-in for Unity's assets: Resources reads TextAssets from the "Resources" folder beside the game's
// assembly (null when missing). Art cannot be had here, so a sprite, texture or prefab of a sprite is a blank
// placeholder named after its path; LoadAll of a sprite sheet gives three such sprites.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text) => this.text = text;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public static Sprite Blank(string name) => new Sprite { name = name };
    }

    public class Material : Object
    {
        public Material(string name = "Material") => this.name = name;

        /// <summary>A shader's parameter: nothing is drawn here (no renderer), so it has no effect.</summary>
        public void SetFloat(string property, float value) { }
    }

    public static class Resources
    {
        /// <summary>The folder the assets are read from: "Resources" beside the first assembly that ships one.</summary>
        public static string folder = FindFolder();

        static string FindFolder()
        {
            var dir = AppContext.BaseDirectory;
            return Path.Combine(dir, "Resources");
        }

        static readonly string[] artExtensions = { ".png", ".jpg" };

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            var name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                var file = new[] { ".xml", ".txt", ".json", ".bytes", "" }.Select(e => Path.Combine(folder, path + e)).FirstOrDefault(File.Exists);
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
            }
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D { name = name };
            if (type == typeof(GameObject))
            {
                // A prefab of a sprite: an object with a SpriteRenderer that shows a blank sprite of its name.
                var go = Engine.Prefab(StripArt(name));
                go.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(StripArt(name));
                return go;
            }
            return null;
        }

        static string StripArt(string name) =>
            artExtensions.Aggregate(name, (n, e) => n.EndsWith(e, StringComparison.OrdinalIgnoreCase) ? n.Substring(0, n.Length - e.Length) : n);

        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                var name = Path.GetFileName(path);
                return Enumerable.Range(0, 3).Select(i => (T)(Object)Sprite.Blank(name + "_" + i)).ToArray();
            }
            var one = Load<T>(path);
            return one == null ? new T[0] : new[] { one };
        }
    }
}
