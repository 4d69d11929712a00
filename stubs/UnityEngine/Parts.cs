// Stand-in for the Unity engine's renderers, animation, particles, sound, resources,
// 2D colliders and inspector attributes: only what the game calls. Nothing is drawn or heard.
using System;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    // Keeps the name of the state it was told to play.
    public class Animator : Behaviour
    {
        public string currentStateName { get; private set; }

        public void Play(string stateName)
        {
            currentStateName = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            currentStateName = stateName;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    // Writes what it plays to the console.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[sound] " + clip?.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Console.WriteLine("[sound] " + clip?.name);
        }
    }

    // The game's art and sound are not in the project: every load gives a blank placeholder.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var placeholder = Activator.CreateInstance<T>();
            placeholder.name = path;
            return placeholder;
        }
    }

    public class Collider2D : Behaviour
    {
        public virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        public override bool OverlapPoint(Vector2 point) => transform.BoxHolds(point, offset, size);
    }

    public static class Physics2D
    {
        // The topmost collider under the point: the last in hierarchy order.
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D hit = null;
            foreach (var go in EngineLoop.InHierarchyOrder())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.components)
                {
                    if (c is Collider2D collider && collider.enabled && collider.OverlapPoint(point))
                    {
                        hit = collider;
                    }
                }
            }
            return hit;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute() : this(8f)
        {
        }

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }
}
