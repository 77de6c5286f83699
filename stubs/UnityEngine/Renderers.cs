// Stand-in for UnityEngine's Renderer, MeshRenderer, SpriteRenderer, TextMesh and Canvas (Unity
// engine): they draw nothing; they keep what the game sets (sprite, colour, text, material,
// the canvas's camera).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Bounds bounds;
        public Material sharedMaterial = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        // A property, so that the engine's blank-filling of serialized fields leaves it null.
        public Camera worldCamera { get; set; }
    }
}
