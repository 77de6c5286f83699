// Stand-in for 2D Toolkit's sprites, sprite collections, fonts and text mesh (tk2d plug-in):
// they keep the sprite name, colour, scale, size and text the game sets; nothing is drawn.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dFontData : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] string _spriteName = "";

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public tk2dSpriteCollectionData Collection { get; private set; }
    // The name last given to SetSprite (for the host and tests; the plug-in keeps an id).
    public string spriteName { get { return _spriteName; } }

    public void SetSprite(string name) { _spriteName = name; }
    public void SetSprite(tk2dSpriteCollectionData collection, string name) { Collection = collection; _spriteName = name; }

    // Without sprite art every sprite is a unit square, centred, times its scale.
    public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(_scale.x, _scale.y, 0)); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(50, 50);
    public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; } }
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    public string text { get { return _text; } set { _text = value ?? ""; } }
    public tk2dFontData font { get; set; }
    // The text is current as soon as it is set; there is no mesh to rebuild.
    public void Commit() { }
}
