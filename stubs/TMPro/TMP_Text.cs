// Stand-in for TextMeshPro (TMPro): text components keep their text, colour, size and material; there is no text layout,
// so no link is ever found under a point.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36;
        [SerializeField] private Material m_fontMaterial;
        private TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public virtual string text { get => m_text; set => m_text = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public Material fontMaterial { get => m_fontMaterial; set => m_fontMaterial = value; }
        public TMP_TextInfo textInfo => m_textInfo;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        internal string linkID;

        public string GetLinkID() => linkID;
    }

    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) => -1;
    }
}
