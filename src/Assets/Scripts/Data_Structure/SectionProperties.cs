using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SectionProperties
{
    /// <summary>
    /// Section's infos (name & id related to db for loading)
    /// </summary>
    public string name;
    public string id;
    public string color;

    /// <summary>
    /// Properties
    /// </summary>
    public Vector3 position;
    public Vector2 size;
    public bool isPicked;

    /// <summary>
    /// Section's hierarchy (parent id & children)
    /// </summary>
    public string parentId;
    /// <summary>
    /// Initialised here so a newly constructed section starts with an empty child list rather than
    /// null.
    /// </summary>
    public SectionChildrenList childrenInformation = new SectionChildrenList();
}

/// <summary>
/// Serializable so Unity can store it as a nested field of SectionProperties.
/// </summary>
[Serializable]
public class SectionChildrenList
{
    public List<string> iDList = new List<string>();
    public List<Vector3> positionList = new List<Vector3>();
}
