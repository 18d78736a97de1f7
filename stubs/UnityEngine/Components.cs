// Stand-in for Unity's built-in components. Nothing is drawn or played here: renderers keep their sprite,
// colour and material, TextMesh its text, the orthographic Camera maps screen to world, Animator stores its
// parameters, ParticleSystem counts what it emits and AudioSource.PlayClipAtPoint logs the clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>Orthographic: the screen's centre is the camera's position; the screen's height is 2 × orthographicSize.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var unitsPerPixel = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, c.z + p.z);
        }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
        public int sortingOrder;
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class ParticleSystem : Component
    {
        public int emitted;

        public void Emit(int count) => emitted += count;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public float volume = 1;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) =>
            Debug.Log("Sound: " + (clip != null ? clip.name : "none"));
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    /// <summary>A web request; nothing is fetched here: it completes at once with an empty answer and the error it met.</summary>
    public class WWW : IDisposable
    {
        public string text { get; } = "";
        public string error { get; } = "no network on this host";
        public bool isDone => true;

        public WWW(string url)
        {
            Debug.Log("WWW " + url + ": " + error);
        }

        /// <summary>Unity frees the request's native buffers here; this one never opened any.</summary>
        public void Dispose()
        {
        }
    }
}
