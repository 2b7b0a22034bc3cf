using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Start and Update are empty, so this component has no behaviour.
/// </summary>
public class PlayerBrainstormManager : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        
    }
}
