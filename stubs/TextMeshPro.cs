// Stand-in for TextMesh Pro: the UI text component the scripts use, a Graphic holding a string.
// Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] private string _text;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
