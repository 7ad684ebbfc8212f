// A plain stand-in for Unity's UI: the state of images, toggles and texts, with nothing drawn.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn { get; set; } = true;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
