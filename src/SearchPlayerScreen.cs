/*
 * Searches for players by text, lists the results in a scroll view, and opens another player's
 * detail screen on click. SearchForPlayer fills searchResult and builds one empty placeholder per
 * entry. The scroll then calls CreateOneItem and OnClickItem with indexes into that list. Rank
 * icons load for each row in the background. When the screen is disabled, the local player's
 * avatar, bicycle and frame colour are put back on the shown player model.
 */
using UniRx.Async;
using System.Collections.Generic;
using static Networking.Api;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class SearchPlayerScreen : MonoBehaviour
{
    [SerializeField] protected UIScrollBase scroll;

    [SerializeField]
    private InputField searchBox;

    [SerializeField]
    private Button btnSearch;

    [SerializeField]
    private GameObject NoneText;

    public List<UserInfo> searchResult;

    private GameObject playerDetailScreen;

    [Inject] private readonly UserRankLevelResolver userRankLevelResolver;
    
    private void Awake()
    {
        // Inactive objects are included, so the detail screen is found even while hidden.
        playerDetailScreen = FindObjectOfType<PlayerInformationController>(true).gameObject;
    }

    void Start()
    {
        scroll.OnClickOneItem = OnClickItem;
        scroll.OnCreateOneItem = CreateOneItem;

        // The button and the Return key in Update both start a search, fire-and-forget.
        btnSearch.onClick.AddListener(() => { SearchForPlayer().Forget(); });
    }

    void Update()
    {
        // Checked every frame while this screen is enabled, whatever has focus.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            SearchForPlayer().Forget();
        }
    }
    
    void OnEnable()
    {
        // Reopening clears the old rows and the search text, but searchResult and NoneText keep
        // their last state.
        foreach (UIScrollItemBase item in scroll.ListItems)
        {
            Destroy(((UIItemListPlayer)item).gameObject);
        }
        scroll.ListItems.Clear();

        searchBox.text = string.Empty;
    }

    protected virtual void OnClickItem(int index)
    {
        // The clicked index addresses searchResult directly. target.garage must be set, since its
        // avatar, bicycle and frame colour are read.
        UserInfo target = searchResult[index];
        OpenPlayerDetail(target.nickname, target.iconId, target.totalCalories, target.totalDistance, target.introduction, otherUserId: target.userId,
            otherPoint: target.point, otherPointRank:target.pointRank, otherAvatarId: target.garage.useAvatarId, otherBicycleId: target.garage.useBicycleId, otherColor: target.garage.bicycleFrameColor, otherGender: target.gender);
    }

    protected virtual void CreateOneItem(UIScrollItemBase item)
    {
        UIItemListPlayer playerInfo = (UIItemListPlayer)item;
        int index = playerInfo.MyIndex;
        // The row is filled right away, and its rank icon arrives later from GetPlayerRank.
        playerInfo.SetupPlayer(searchResult[index].userId, searchResult[index].nickname, searchResult[index].iconId, searchResult[index].iconUrl, searchResult[index].introduction, false, false);
        GetPlayerRank(searchResult[index].userId, playerInfo).Forget();
    }
    
    private async UniTask GetPlayerRank(int userId, UIItemListPlayer userItem)
    {
        PlayerRankLevel rankInfo = await RankLevel.GetPlayerRankLevel(userId);
        // A null answer or RankId 0 passes null, so the row shows no rank sprite.
        userItem.ShowPlayerRank(rankInfo == null || rankInfo.RankId == 0 ? null : userRankLevelResolver.GetRankSprite(rankInfo.RankId));
    }

    protected virtual async UniTask SearchForPlayer()
    {
        // Old rows are destroyed before the empty-text check, so an empty query returns with an
        // empty list and leaves searchResult untouched.
        foreach (UIScrollItemBase item in scroll.ListItems)
        {
            Destroy(((UIItemListPlayer)item).gameObject);
        }
        scroll.ListItems.Clear();

        string searchString = searchBox.text;
        if (string.IsNullOrEmpty(searchString))
            return;
        searchResult = new List<UserInfo>();
        UserInfo[] resultResponse = await User.SearchPlayer(searchString);
        if (resultResponse != null)
        {
            // A null response turns into an empty list, so NoneText shows. Example: 3 users
            // returned give 3 blank ItemDataBase entries, and CreateOneItem reads rows 0 to 2 from
            // searchResult.
            searchResult = new List<UserInfo>(resultResponse);
        }
        else
        {
            searchResult = new List<UserInfo>();
        }
        NoneText.SetActive(searchResult.Count == 0);

        List<ItemDataBase> items = new List<ItemDataBase>();
        foreach (var result in searchResult)
        {
            items.Add(new ItemDataBase());
        }
        scroll.Initialize(items);
    }

    public void OpenPlayerDetail(string otherNickname = null, int otherIconId = 0, float otherTotalCalories = 0, float otherTotalDistance = 0, string otherIntroduction = null, int otherUserId = 0, int otherPoint = 0, int otherPointRank = 0, int otherAvatarId = 0, int otherBicycleId = 0, string otherColor = null, int otherGender=0)
    {
        // Passes false along with the other player's fields, whereas
        // ScreenManager.OpenPlayerDetailScreen passes only true.
        playerDetailScreen.GetComponent<PlayerInformationController>().SetupData(false, otherNickname, otherIconId, otherTotalCalories, otherTotalDistance, otherIntroduction, otherUserId, otherPoint, otherPointRank, otherAvatarId, otherBicycleId, otherColor, otherGender);
        playerDetailScreen.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        //Retain player current avatar and bicycle before search other player
        Material avatarMaterial = AssetModels.Instance.GetCharacterAvatarAsset(RuntimeData.user.info.garage.useAvatarId).BodyMaterial;
        // Both materials come from GetCharacterAvatarAsset, and the bicycle one is keyed by
        // useBicycleId.
        Material bicycleMaterial = AssetModels.Instance.GetCharacterAvatarAsset(RuntimeData.user.info.garage.useBicycleId).BikeMaterial;
        CustomPlayer player;

        //Check if player is in Home screen
        if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == (int)RoomType.HOME)
            player = FindObjectOfType<CustomPlayer>(true);
        else
            player = GameController.Instance.GetShowroomModel();

        player.SetupPlayer(avatarMaterial, bicycleMaterial);

        string color = RuntimeData.user.info.garage.bicycleFrameColor;
        // The values "string" and "a" skip tinting. Any other value must parse as a float hue (0
        // to 1 for HSVToRGB), with a point or a comma, or it skips tinting too.
        if (string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "string") != 0 && string.Compare(RuntimeData.user.info.garage.bicycleFrameColor, "a") != 0
            && float.TryParse(color?.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var hue))
        {
            // Uses full saturation and value. For example, "0,5" becomes 0.5, and HSVToRGB(0.5, 1,
            // 1) gives cyan (0, 1, 1).
            Color cl = Color.HSVToRGB(hue, 1f, 1f);
            player.ChangeBikeColor(cl);
        }
        
    }
}
