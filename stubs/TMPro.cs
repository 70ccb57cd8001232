// Stand-in for TextMeshPro's UI label (TMPro): it keeps its text and draws nothing.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
