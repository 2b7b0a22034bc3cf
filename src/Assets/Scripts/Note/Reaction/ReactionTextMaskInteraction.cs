using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

public class ReactionTextMaskInteraction : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if (GetComponent<TextMeshPro>())
        {
            TextMeshPro tmp = GetComponent<TextMeshPro>();
            // Works on a copy so other texts sharing the font material keep their settings; this
            // text draws only where the stencil value equals 1.
            Material customMaterial = new Material(tmp.fontMaterial);
            customMaterial.renderQueue = 3002;
            customMaterial.SetInt("_Stencil", 1);
            customMaterial.SetInt("_StencilComp", (int)CompareFunction.Equal);
            customMaterial.SetInt("_StencilOp", (int)StencilOp.Keep);
            customMaterial.EnableKeyword("MASK_SOFT");
            tmp.fontMaterial = customMaterial;
        }
    }
}
