using System;

/// <summary>
/// The JSON of an "item" room message.
/// </summary>
[Serializable]
public class ItemSkillData
{
    /// <summary>
    /// The master item id.
    /// </summary>
    public int id;
    public int userId;
    public int rank;
    /// <summary>
    /// The rider the message is about.
    /// </summary>
    public string sessionId;
    public ItemAction action;
}
