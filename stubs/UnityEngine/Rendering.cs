// A stand-in for the Unity engine: renderers, materials, the render pipeline's Volume, Tilemap
// colour and the timeline's PlayableDirector. Nothing is drawn: each keeps the state the scripts
// set and read.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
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
        }

        /// <summary>Nothing is drawn, so no shader property is kept.</summary>
        public void SetInt(string name, int value) { }
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material instanceMaterial;

        /// <summary>This renderer's own material, a blank one made on first use.</summary>
        public Material material => instanceMaterial ??= new Material(string.Empty);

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
                if (sprite == null) return base.bounds;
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
