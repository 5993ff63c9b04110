// Stand-in for Unity UI's Graphic, Image and RawImage (UnityEngine.UI): they keep what the scripts set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        // A UI graphic always sits on a RectTransform (Unity requires one); it is added if the host left it out.
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool fillCenter = true;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        static Texture2D white;
        public Texture texture;
        // As in Unity, an empty RawImage shows a plain white texture.
        public Texture mainTexture
        {
            get
            {
                if (texture != null) return texture;
                if (white == null) { white = new Texture2D(1, 1); white.SetPixel(0, 0, Color.white); white.Apply(); }
                return white;
            }
        }
    }
}
