// A stand-in for the Unity engine: renderers, materials, the render pipeline's Volume, Tilemap
// colour and the timeline's PlayableDirector. Nothing is drawn: each keeps the state the scripts
// set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [NonSerialized] private Dictionary<string, int> ints = new Dictionary<string, int>();

        public Vector2 mainTextureOffset { get; set; }

        /// <summary>The host's materials.</summary>
        public Material(string name)
        {
            this.name = name;
        }

        /// <summary>A copy of another material (a blank one when null).</summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            foreach (var pair in source.ints) ints[pair.Key] = pair.Value;
        }

        public void SetInt(string name, int value) => ints[name] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        [NonSerialized] private Material instanceMaterial;

        /// <summary>This renderer's own copy of its shared material, made on first use, as in the engine.</summary>
        public Material material
        {
            get
            {
                if (instanceMaterial == null)
                {
                    instanceMaterial = new Material(sharedMaterial);
                    if (sharedMaterial != null) instanceMaterial.name = sharedMaterial.name + " (Instance)";
                }
                return instanceMaterial;
            }
            set
            {
                instanceMaterial = value;
                sharedMaterial = value;
            }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;

        /// <summary>The sprite's size in world units around the transform position (its pivot).</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var spriteBounds = sprite.bounds;
                return new Bounds(transform.position + spriteBounds.center, spriteBounds.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }
}

namespace UnityEngine.Rendering
{
    public enum CompareFunction { NotEqual = 6 }

    /// <summary>The render pipeline's post-processing volume: only its weight.</summary>
    public class Volume : Behaviour
    {
        public float weight = 1f;
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>Keeps its play state; no timeline is evaluated.</summary>
    public class PlayableDirector : Behaviour
    {
        [NonSerialized] private PlayState stateValue = PlayState.Paused;

        public PlayState state => stateValue;

        public void Play() => stateValue = PlayState.Playing;

        public void Stop() => stateValue = PlayState.Paused;
    }
}
