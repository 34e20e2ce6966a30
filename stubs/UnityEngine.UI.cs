// Stand-in for Unity's UI (UnityEngine.UI), not Unity itself: the widgets' values that src/ sets; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Image : Behaviour { public float fillAmount = 1; }
    public class Button : Behaviour { }
}
