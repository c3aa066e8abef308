// Stand-in for Unity's UI components, Image and Text: they hold what they show; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;
    }

    public class Text : Component
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public string text = string.Empty;
    }
}
