// Stand-in for TextMeshPro: text components that keep their text, colour and gradient.
using UnityEngine;

namespace TMPro
{
    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
        {
            this.topLeft = topLeft;
            this.topRight = topRight;
            this.bottomLeft = bottomLeft;
            this.bottomRight = bottomRight;
        }
    }

    /// <summary>
    /// Nothing is drawn, and TextMeshPro's enableVertexGradient switch for colorGradient is absent.
    /// </summary>
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public VertexGradient colorGradient;
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
