// A plain stand-in for the Unity engine: sound (printed, as the speakers' stand-in), named blank
// clips and textures, the animator's parameters, particles, the camera and the UI's renderer.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioClip : Object {
        public AudioClip(string name) { this.name = name; }
    }

    public class Texture : Object {
        public Texture(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour {
        /// <summary>Prints a line "sound NAME".</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { Console.WriteLine("sound " + clip.name); }
    }

    /// <summary>Keeps the float and trigger parameters it is given.</summary>
    public class Animator : Behaviour {
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private HashSet<string> m_triggers = new HashSet<string>();

        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) => m_floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetTrigger(string name) { m_triggers.Add(name); }
        /// <summary>For a trigger: whether it was set.</summary>
        public bool GetBool(string name) => m_triggers.Contains(name);

        internal override Component Copy(GameObject owner) {
            Animator copy = (Animator)base.Copy(owner);
            copy.m_floats = new Dictionary<string, float>(m_floats);
            copy.m_triggers = new HashSet<string>(m_triggers);
            return copy;
        }
    }

    public class ParticleSystem : Component {
        public bool isPlaying;

        public void Play() { isPlaying = true; }
    }

    public class Camera : Behaviour {
        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class CanvasRenderer : Component {
        private float m_alpha = 1f;

        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() => m_alpha;
    }
}
