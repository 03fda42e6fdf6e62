/// <summary>
/// Base of the data behind one row of a UIScrollBase list. A plain ItemDataBase is a placeholder
/// row: the screen fills the row from its own list by the row's index.
/// </summary>
[System.Serializable]
public class ItemDataBase
{
}
