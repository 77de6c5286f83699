// Stand-in for UnityEngine.UI (Unity's UI package): Graphic, MaskableGraphic, Image, Text,
// Selectable, InputField, LayoutElement, ScrollRect. Nothing is drawn or laid out; each keeps
// what the game sets (colour, sprite, text, sizes, scroll position).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour
    {
        public void Select() { EventSystem.current.SetSelectedGameObject(gameObject, null); }
    }

    public class InputField : Selectable
    {
        public string text = "";
        public bool isFocused { get; private set; }
        public void ActivateInputField() { isFocused = true; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight = -1f;
        public float preferredHeight = -1f;
    }

    public class ScrollRect : UIBehaviour
    {
        // 1 is the top, 0 the bottom, as in Unity.
        public float verticalNormalizedPosition = 1f;
    }
}
