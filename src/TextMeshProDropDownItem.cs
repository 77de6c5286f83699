using TMPro;


// needed just for drop down menu
public class TextMeshProDropDownItem : tk2dUIDropDownItem
{
    public TextMeshPro textMeshProLabel;

    /// <summary>
    /// Reads and writes the TextMesh Pro label in place of the base item's text.
    /// </summary>
    public string LabelText
    {
        get { return textMeshProLabel.text; }
        set { textMeshProLabel.text = value; }
    }
}
