using System.Linq;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Before a race that allows items: the rider's special items (garage items still held), one row each (made from the
/// inactive row template); the row picked is the item carried into the race. Closing the screen (the close button,
/// or the start) shows the carried item on the use button, which uses it once during the race.
/// </summary>
public class ChooseItemScreen : MonoBehaviour
{
    [SerializeField] private Transform itemList;
    [SerializeField] private Button itemTemplate;
    [SerializeField] private Text txtChosen;
    [SerializeField] private Button btnClose;
    [SerializeField] private Button btnUseItem;

    [Inject] private readonly ConfigDataManager configDataManager;
    [Inject] private readonly ItemSkillResolver itemSkillResolver;

    private ItemSkillController itemSkillController;
    private int? chosenItemId;

    public ItemSkillController ItemSkillController =>
        itemSkillController ?? (itemSkillController = new ItemSkillController(configDataManager, itemSkillResolver));

    private void Awake()
    {
        btnClose.onClick.AddListener(OnClose);
        btnUseItem.onClick.AddListener(() => UseChosen().Forget());
        btnUseItem.gameObject.SetActive(false);
        itemTemplate.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        foreach (Transform row in itemList)
        {
            if (row != itemTemplate.transform)
            {
                Destroy(row.gameObject);
            }
        }
        var items = RuntimeData.user.info.garage.items ?? new UserItem[0];
        foreach (var owned in items.Where(x => x.quantity > 0 && configDataManager.GetMasterItem(x.id).IsValid))
        {
            var id = owned.id;
            var row = Instantiate(itemTemplate, itemList);
            row.name = "Item_" + id;
            row.gameObject.SetActive(true);
            row.GetComponentInChildren<Text>().text = $"{ItemName(id)} ×{owned.quantity}";
            row.onClick.AddListener(() => Choose(id));
        }
        txtChosen.text = chosenItemId.HasValue ? ItemName(chosenItemId.Value) : "";
    }

    private static string ItemName(int id)
    {
        var name = RuntimeData.specialItems?.FirstOrDefault(x => x.id == id)?.name;
        return string.IsNullOrEmpty(name) ? "アイテム" + id : name;
    }

    private void Choose(int id)
    {
        chosenItemId = id;
        txtChosen.text = ItemName(id);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
        btnUseItem.gameObject.SetActive(chosenItemId.HasValue);
        if (chosenItemId.HasValue)
        {
            btnUseItem.GetComponentInChildren<Text>().text = ItemName(chosenItemId.Value);
        }
    }

    private async UniTask UseChosen()
    {
        if (!chosenItemId.HasValue)
        {
            return;
        }
        var id = chosenItemId.Value;
        chosenItemId = null;
        btnUseItem.gameObject.SetActive(false);
        await ItemSkillController.Use(id);
    }
}
