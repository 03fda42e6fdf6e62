using System;

/// <summary>
/// An avatar (shirt) of the store. Every field comes from StoreBase. Declared in the global
/// namespace, so in files that also import UnityEngine the name means this class, not
/// UnityEngine.Avatar.
/// </summary>
[Serializable]
public class Avatar : StoreBase
{
}
