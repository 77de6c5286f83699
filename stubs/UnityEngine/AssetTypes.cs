// Stand-in for UnityEngine's asset types (Unity engine): Sprite, Texture, Texture2D, AudioClip,
// Material, TextAsset, ScriptableObject. Art and sound are blank placeholders (a name only);
// a TextAsset holds the text and bytes of its file.
using System.Text;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
        public void SetTexture(string propertyName, Texture texture) { if (propertyName == "_MainTex") mainTexture = texture; }
    }

    public class TextAsset : Object
    {
        readonly string content;
        readonly byte[] data;
        public TextAsset() : this(null, "", null) { }
        // text or bytes may be null: each is then made from the other (UTF-8).
        public TextAsset(string name, string text, byte[] bytes)
        {
            this.name = name;
            content = text ?? (bytes == null ? "" : Encoding.UTF8.GetString(bytes));
            data = bytes ?? Encoding.UTF8.GetBytes(content);
        }
        public string text { get { return content; } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return content; }
    }

    public class ScriptableObject : Object { }
}
