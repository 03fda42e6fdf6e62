/*
 * Serializable challenge record: id, name, integer end time, current value and success flag.
 */
using System;

[Serializable]
public class ChallengeDto
{
    public int id;
    public string name;
    public int endTime;
    public int current;
    public bool success;
}
