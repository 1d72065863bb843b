// Stand-in for TextMesh Pro (TMPro): the text components' values and the shader property ids. Nothing is rendered.
using UnityEngine;

namespace TMPro
{
    /// <summary>What both text components share: the text and how it would look.</summary>
    public abstract class TMP_Text : MonoBehaviour
    {
        private Material _ownMaterial;

        public string text = "";
        public float fontSize = 36f;
        public Color color = Color.white;
        public Color32 outlineColor;
        public float outlineWidth;
        public Material fontSharedMaterial;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>This text's own copy of the shared material, made on first use.</summary>
        public Material fontMaterial
        {
            get
            {
                if (_ownMaterial == null)
                {
                    _ownMaterial = fontSharedMaterial != null ? new Material(fontSharedMaterial) : new Material((Shader)null);
                }
                return _ownMaterial;
            }
        }
    }

    /// <summary>Text in the world (a mesh).</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Text on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Ids of the text shader's properties (for Material.SetColor / SetFloat).</summary>
    public static class ShaderUtilities
    {
        public static int ID_UnderlayColor = 1;
        public static int ID_UnderlayOffsetX = 2;
        public static int ID_UnderlayOffsetY = 3;
        public static int ID_UnderlayDilate = 4;
        public static int ID_UnderlaySoftness = 5;
    }
}
