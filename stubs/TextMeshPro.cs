// Stand-in for the TextMeshPro plug-in (TMPro): a text component with its text and colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }
}
