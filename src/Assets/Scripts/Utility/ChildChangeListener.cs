/*
 * Raises OnChildChanged whenever Unity reports a change to this transform's direct children.
 */
using UnityEngine;
using System;

public class ChildChangeListener : MonoBehaviour
{
    public event Action OnChildChanged;

    private void OnTransformChildrenChanged()
    {
        OnChildChanged?.Invoke();
    }
}
