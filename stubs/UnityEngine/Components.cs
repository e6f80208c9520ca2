// Stand-in of the Unity engine's built-in components and assets: Camera, AudioSource, renderers,
// ParticleSystem and the placeholder assets (AudioClip, Texture, Sprite, Font, TextAsset). Nothing
// renders; AudioSource prints what a speaker would play.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }
        public float time { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            isPlaying = true;
            time = 0;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Sound: {0} on {1}, pitch {2:0.00}, volume {3:0.00}", clip.name, name, pitch, volume));
        }

        /// <summary>Runs the clip on; at its end it rewinds to 0 and stops, or starts over when looping.</summary>
        internal void Advance(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime;
            if (time < clip.length) return;
            time = 0;
            isPlaying = loop;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }

    public class ParticleSystem : Component
    {
    }

    /// <summary>A named placeholder for an asset.</summary>
    public class Asset : Object
    {
        public Asset(string name) { this.name = name; }
    }

    public class Texture : Asset { public Texture(string name) : base(name) { } }
    public class Sprite : Asset { public Sprite(string name) : base(name) { } }
    public class Font : Asset { public Font(string name) : base(name) { } }

    public class AudioClip : Asset
    {
        public float length;

        public AudioClip(string name, float length) : base(name) { this.length = length; }
    }

    public class TextAsset : Asset
    {
        public string text;

        public TextAsset(string name, string text) : base(name) { this.text = text; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
