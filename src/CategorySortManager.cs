using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sort buttons above a course list. A button picks its order; pressing the same button again
/// turns the order round. It sorts the list of the screen it belongs to: the training list, the
/// share-ride list or the course choice of a new share ride.
/// </summary>
public class CategorySortManager : MonoBehaviour
{
    public enum Category
    {
        None,
        Name,
        Time,
        Favorite,
        NewUpdate,
        StartTime
    }

    [SerializeField] private Button btnSortName;
    [SerializeField] private Button btnSortTime;
    [SerializeField] private Button btnSortFavorite;
    [SerializeField] private Button btnSortNewUpdate;
    [SerializeField] private Button btnSortStartTime;
    [SerializeField] private Text txtCurrentSort;

    private MapTrainningScreen trainingScreen;
    private MapFreeRideScreen shareRideScreen;
    private SRCourseSelectController courseSelect;

    private Category current = Category.None;
    private bool up = true;

    private void Awake()
    {
        // The list this sorts is the screen the buttons sit in.
        trainingScreen = GetComponentInParent<MapTrainningScreen>(true);
        shareRideScreen = GetComponentInParent<MapFreeRideScreen>(true);
        courseSelect = GetComponentInParent<SRCourseSelectController>(true);
    }

    private void Start()
    {
        btnSortName.onClick.AddListener(() => OnClickCategory(Category.Name));
        btnSortTime.onClick.AddListener(() => OnClickCategory(Category.Time));
        btnSortFavorite.onClick.AddListener(() => OnClickCategory(Category.Favorite));
        btnSortNewUpdate.onClick.AddListener(() => OnClickCategory(Category.NewUpdate));
        btnSortStartTime.onClick.AddListener(() => OnClickCategory(Category.StartTime));
    }

    /// <summary>
    /// The training list opens newest first.
    /// </summary>
    public void SetDefaultSort()
    {
        current = Category.NewUpdate;
        up = true;
        Apply();
    }

    /// <summary>
    /// The share-ride list opens by start time, earliest first (the rides the user hosts stay on top).
    /// </summary>
    public void SetSharerideListDefaultSort()
    {
        current = Category.StartTime;
        up = true;
        Apply();
    }

    /// <summary>
    /// Forgets the chosen order without sorting.
    /// </summary>
    public void ResetAll()
    {
        current = Category.None;
        up = true;
        ShowCurrent();
    }

    private void OnClickCategory(Category category)
    {
        if (category == current)
        {
            up = !up;
        }
        else
        {
            current = category;
            // Favourites come first when the order is turned round.
            up = category != Category.Favorite;
        }

        Apply();
    }

    private void Apply()
    {
        ShowCurrent();
        if (courseSelect != null)
        {
            ApplyToCourseSelect();
        }
        else if (shareRideScreen != null)
        {
            ApplyToShareRides();
        }
        else if (trainingScreen != null)
        {
            ApplyToTraining();
        }
    }

    private void ApplyToShareRides()
    {
        switch (current)
        {
            case Category.Name:
                shareRideScreen.SortShareRideName(up);
                break;
            case Category.Time:
                shareRideScreen.SortShareRideTime(up);
                break;
            case Category.StartTime:
                shareRideScreen.SortStartTime(up);
                break;
            default:
                Debug.Log("CategorySortManager: the share-ride list has no order " + current);
                break;
        }
    }

    private void ApplyToTraining()
    {
        switch (current)
        {
            case Category.Name:
                trainingScreen.SortTrainingName(up);
                break;
            case Category.Time:
                trainingScreen.SortTrainingTime(up);
                break;
            case Category.Favorite:
                trainingScreen.SortFavorite(up);
                break;
            case Category.NewUpdate:
                trainingScreen.SortNewUpdate(up);
                break;
            case Category.StartTime:
                trainingScreen.SortStartTime(up);
                break;
        }
    }

    private void ApplyToCourseSelect()
    {
        switch (current)
        {
            case Category.Name:
                courseSelect.SortShareRideName(up);
                break;
            case Category.Time:
                courseSelect.SortShareRideTime(up);
                break;
            case Category.Favorite:
                courseSelect.SortFavorite(up);
                break;
            case Category.NewUpdate:
                courseSelect.SortNewUpdate(up);
                break;
            case Category.StartTime:
                courseSelect.SortStartTime(up);
                break;
        }
    }

    private void ShowCurrent()
    {
        if (txtCurrentSort == null)
        {
            return;
        }

        string label;
        switch (current)
        {
            case Category.Name: label = "名前順"; break;
            case Category.Time: label = "時間順"; break;
            case Category.Favorite: label = "お気に入り"; break;
            case Category.NewUpdate: label = "新着順"; break;
            case Category.StartTime: label = "開始日時順"; break;
            default: label = ""; break;
        }
        txtCurrentSort.text = label == "" ? "" : label + (up ? " ▲" : " ▼");
    }
}
