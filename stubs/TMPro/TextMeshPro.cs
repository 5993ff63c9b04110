// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI and TextMeshPro keep their text and colours;
// nothing is drawn. A line is measured as 18 units per character.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct Extents { public Vector2 max; }
    public struct TMP_LineInfo { public Extents lineExtents; }
    public class TMP_TextInfo { public TMP_LineInfo[] lineInfo; }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public Color faceColor = Color.white;
        public float alpha { get { return color.a; } set { var c = color; c.a = value; color = c; } }
        public TMP_TextInfo textInfo
        {
            get
            {
                string line = (text ?? "").Split('\n')[0];
                var info = new TMP_LineInfo { lineExtents = new Extents { max = new Vector2(line.Length * 18f, 0f) } };
                return new TMP_TextInfo { lineInfo = new[] { info } };
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
