/*
 * Applies outline and underlay styling, set in the inspector, to the TextMeshProUGUI on the same
 * object once at Start. FontMaterial is assigned as the shared material first. When enabled,
 * outline colour and width are then set. When enabled, underlay keywords and shader values are
 * written to the text's own material instance.
 */
using UnityEngine;
using TMPro;

public class TextMeshProSharedMaterialSettings : MonoBehaviour
{
    public bool OutlineEnabled;

    [Range(0, 1.0f)]
    public float OutlineThickness;

    public bool UnderlayEnabled;

    [Range(-1, 1)]
    public float UnderlayOffsetX;

    [Range(-1, 1)]
    public float UnderlayOffsetY;
    
    [Range(-1, 1)]
    public float UnderDilate;
    
    [Range(0, 1)]
    public float UnderlaySoftness;
    
    [Range(0, 1)]
    public float FaceDialate;
    
    [Range(0, 1)]
    public float FaceSoftness;

    public Color OutlineColor;
    public Color UnderlayColor;

    public Material FontMaterial;

    public Color FaceColor;

    void Start()
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        // This is set first so the outline and underlay changes below apply on top of this
        // material.
        text.fontSharedMaterial = FontMaterial;
        if (OutlineEnabled)
        {
            text.outlineColor = (Color32)OutlineColor;
            text.outlineWidth = OutlineThickness;
        }

        if (UnderlayEnabled)
        {
            // fontMaterial gives this text its own material instance, so the underlay settings do
            // not spread to other texts that share FontMaterial.
            text.fontMaterial.EnableKeyword("UNDERLAY_ON");
            // Turning inner underlay off makes the shader draw the underlay outside the glyphs,
            // shifted by the offsets below.
            text.fontMaterial.DisableKeyword("UNDERLAY_INNER");
            text.fontMaterial.SetColor(ShaderUtilities.ID_UnderlayColor, UnderlayColor);
            text.fontMaterial.SetFloat(ShaderUtilities.ID_UnderlayOffsetX, UnderlayOffsetX);
            text.fontMaterial.SetFloat(ShaderUtilities.ID_UnderlayOffsetY, UnderlayOffsetY);
            text.fontMaterial.SetFloat(ShaderUtilities.ID_UnderlayDilate, UnderDilate);
            text.fontMaterial.SetFloat(ShaderUtilities.ID_UnderlaySoftness, UnderlaySoftness);
        }

    }
}
