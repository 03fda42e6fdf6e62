using System;

/// <summary>
/// Body of the count requests that answer an object: {"count": n}.
/// </summary>
[Serializable]
public class Amount
{
    public int count;
}
