/*
 * On enable, sets the render queue of this object's mesh renderer, or else its sprite renderer, to
 * 3002.
 */
using UnityEngine;

public class MaskObjects : MonoBehaviour
{
    void OnEnable()
    {
        if (GetComponent<MeshRenderer>())
        {
            GetComponent<MeshRenderer>().material.renderQueue = 3002;
        }
        else if (GetComponent<SpriteRenderer>())
        {
            GetComponent<SpriteRenderer>().material.renderQueue = 3002;
        }
    }
}
