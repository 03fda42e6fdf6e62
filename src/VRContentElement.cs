/*
 * Holds one course entry: its index, course data, thumbnail, overview text and public join and
 * download buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class VRContentElement : MonoBehaviour
{
    public int index;
    [SerializeField]
    private Image thumbnail;
    [SerializeField]
    private Text overview;
    public Button join;
    public Button downloadSource;
    public CourseInfo course;

    public void SetInfor(string overview = null)
    {
        // A null overview keeps the current text.
        if(overview != null)
        {
            this.overview.text = overview;
        }
    }
    public void SetImage(Sprite sp)
    {
        this.thumbnail.sprite = sp;
    }
}
