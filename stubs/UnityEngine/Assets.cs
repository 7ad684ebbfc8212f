// A plain stand-in for the Unity engine: rendering, audio, animation and saved preferences,
// reduced to the state the scripts set and read. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            color = mat.color;
        }
    }

    public class Renderer : Component
    {
        private bool instanced;

        public Material[] sharedMaterials { get; set; } = new Material[0];

        /// <summary>On first use the renderer gets its own copy of each material.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    sharedMaterials = sharedMaterials.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return sharedMaterials;
            }
        }

        public Material material { get { return materials[0]; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera on the object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, int> integers;

        public void SetInteger(string name, int value)
        {
            integers = integers ?? new Dictionary<string, int>();
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return integers != null && integers.TryGetValue(name, out int value) ? value : 0;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        internal override void RunAwake()
        {
            if (playOnAwake && enabled && clip)
                Play();
        }

        public void Play()
        {
            isPlaying = clip;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            isPlaying = isPlaying || oneShot;
        }
    }

    /// <summary>
    /// Integer preferences, kept in a small text file of key=value lines that the next run reads
    /// back. The file's path is settable so tests use their own.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;

        public static string path = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(path))
                    {
                        foreach (string[] pair in File.ReadAllLines(path).Select(l => l.Split('=')).Where(p => p.Length == 2))
                            values[pair[0]] = int.Parse(pair[1]);
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>Forgets unsaved values, so the next read comes from the file, as after a restart.</summary>
        internal static void Unload()
        {
            values = null;
        }
    }
}
