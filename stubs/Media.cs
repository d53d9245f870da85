// Stand-in for the Unity engine's art and sound: blank meshes, textures and clips; materials that keep
// their values; renderers; and a speaker that prints each clip it starts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Vector3.
    /// </summary>
    public class Mesh : Object { }

    public class Texture : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class AudioClip : Object
    {
        public float length;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Kept as set, even outside 0..1, unlike Unity, which clamps an AudioSource's volume to
        /// that range.
        /// </summary>
        public float volume = 1;
        public bool loop, playOnAwake = true, ignoreListenerVolume;
        public AudioRolloffMode rolloffMode;
        float playingUntil = -1;

        /// <summary>For the clip's length, or while it loops.</summary>
        public bool isPlaying => Time.unscaledTime < playingUntil;

        public void Play()
        {
            // With no clip this throws, unlike Unity, where Play with no clip plays nothing.
            playingUntil = loop ? float.PositiveInfinity : Time.unscaledTime + clip.length;
            Sound(clip);
        }

        public void Stop() => playingUntil = -1;

        public void PlayOneShot(AudioClip oneShot)
        {
            playingUntil = Math.Max(playingUntil, Time.unscaledTime + oneShot.length);
            Sound(oneShot);
        }

        void Sound(AudioClip played) =>
            Console.WriteLine($"sound: {played.name} at volume {(ignoreListenerVolume ? volume : volume * AudioListener.volume):0.00}");
    }
}
