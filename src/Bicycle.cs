using System;

/// <summary>
/// A bicycle of the store. Every field comes from StoreBase.
/// </summary>
[Serializable]
public class Bicycle : StoreBase
{
}
