// Stand-ins for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, Material, Texture2D, Light, ParticleAnimator
// and RenderSettings (Unity 4): components and assets that only keep their values; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        Material shared;
        [NonSerialized] bool own;

        // As in Unity, the first use gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!own) { shared = shared is null ? new Material() : new Material(shared); own = true; }
                return shared;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = Color.white;
        internal Material() { }
        internal Material(Material source) { name = source.name + " (Instance)"; color = source.color; }
    }

    public class Texture2D : Object { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class ParticleAnimator : Component
    {
        public Color[] colorAnimation = new Color[5];
    }

    public static class RenderSettings
    {
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f);
    }
}
