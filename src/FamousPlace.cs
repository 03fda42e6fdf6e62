using System;

/// <summary>
/// A famous place along the course, as a game-room message names it (MessageData.place).
/// </summary>
[Serializable]
public class FamousPlace
{
    public string name;
    public string description;
    public string imageUrl;
    public float distance;
}
