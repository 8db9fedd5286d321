/*
 * Stand-in for TextMesh Pro's UI text (TMPro.TextMeshProUGUI): it keeps its text.
 */
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = string.Empty;
    }
}
