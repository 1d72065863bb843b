// Stand-in for the Unity engine (UnityEngine.UI): Graphic, Image, Toggle, ScrollRect. Not the engine: no rendering, audio or physics simulation.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Toggle : Behaviour
    {
        public bool isOn = true;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public RectTransform viewport;
    }
}
