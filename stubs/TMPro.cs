// A plain stand-in for TextMesh Pro: a text component that holds the text it is given.
namespace TMPro;

public class TMP_Text : UnityEngine.MonoBehaviour
{
    public string text { get; set; } = "";

    public void SetText(string sourceText) => text = sourceText;
}
