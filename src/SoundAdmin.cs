using System;

/// <summary>
/// A piece of music offered by the server: its id (also the local file name) and the path it is
/// downloaded from.
/// </summary>
[Serializable]
public class SoundAdmin
{
    public int id;
    public string name;
    public string path;
}
