// Stands in for Unity's UI image and TextMeshPro's text; this is not Unity.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
        public UnityEngine.Color faceColor;
    }
}
