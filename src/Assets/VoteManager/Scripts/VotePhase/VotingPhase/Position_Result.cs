/*
 * An empty component with no behaviour of its own.
 */
using UnityEngine;

public class Position_Result : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
