// Stand-in for UnityEngine.UI.Image and Text: they keep what is set on them.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
