// Stand-in for the UniClipboard plugin's board interface: the first commit holds the plugin's front class and its
// standard board (src/UniClipboard_Plugin.cs), not the interface they share.
public interface IBoard
{
    void SetText(string str);
    string GetText();
}
