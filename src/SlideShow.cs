/*
 * Shows one item of a data array at a time, with back and next buttons. Each move destroys the
 * current item instance and creates a new one through CreateItem. Subclasses can override
 * CreateItem, ShowByIndex and Init. Init must be called with the data before the buttons do
 * anything useful.
 */
using RBLib;
using UnityEngine;
using UnityEngine.UI;

public class SlideShow : MonoBehaviour
{
    [SerializeField] private Button btnNext = default;
    [SerializeField] private Button btnBack = default;
    [SerializeField] private GameObject itemPrefab = default;
    [SerializeField] private Transform container = default;
    private GameObject currentItem;

    public object[] allItems;
    public int currentIndex;   
    public int totalItem;

    // Start is called before the first frame update
    void Start()
    {
        btnNext.onClick.AddListener(OnNext);
        btnBack.onClick.AddListener(OnBack);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public virtual void Init(object[] data)
    {
        totalItem = data.Length;
        allItems = data;
        currentIndex = 0;
        
        if(totalItem > 0)
        {
            ShowByIndex(0);
        }
    }

    public void OnBack()
    {
        // Going back stops at the first item, and going next stops at the last, so currentIndex
        // stays within 0..totalItem-1 when there is data.
        if (currentIndex == 0) return;
        currentIndex--;
        ShowByIndex(currentIndex);
    }

    public void OnNext()
    {
        if (currentIndex == totalItem - 1) return;
        currentIndex++;
        ShowByIndex(currentIndex);
    }

    public void HideChange(bool status)
    { 
        btnBack.SetActive(status);
        btnNext.SetActive(status);
    }

    /// <summary>
    /// Button interactivity comes from currentIndex, not from the index argument. With 3 items at
    /// index 1, both buttons are enabled, and at index 2 only back is enabled.
    /// </summary>
    public virtual void ShowByIndex(int index)
    {
        Debug.Log(totalItem);
        if (currentItem != null)
        {
            Destroy(currentItem);
        }

        // The previous item is destroyed even when there is no data, so an empty slideshow ends up
        // blank.
        if(totalItem == 0)
        {
            return;
        }
        currentItem = CreateItem(index);
        currentItem.SetActive(true);

        btnBack.interactable = currentIndex > 0 ? true : false;
        btnNext.interactable = currentIndex < totalItem - 1 ? true : false;
    }

    /// <summary>
    /// The base version ignores the index and always instantiates the same prefab under container.
    /// </summary>
    public virtual GameObject CreateItem(int index)
    {
        return Instantiate(itemPrefab,container);
    }

}
