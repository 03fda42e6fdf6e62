/*
 * Shows a ghost rider's name, avatar, distance covered, speed and gap to the local rider, but only
 * while RoomManager.mode is 4; in any other mode the object hides itself in both Start and
 * LoadData. LoadData must be called with the ghost before Update does anything, because Update
 * returns while ghost is null. Each frame Update reads the ghost's and the local biker's
 * CurrentLength to fill the text fields. Once the ghost is on the last course path, the readout is
 * pinned to the course length and a speed of 0. The ghost's model also fades by its world distance
 * to the local player's model.
 */
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using UnityEngine.UI;

public class GhostInfoMainScreen : MonoBehaviour
{
    [SerializeField] private Text Name;
    [SerializeField] private Image avatar;
    [SerializeField] private Text roadPass;
    [SerializeField] private Text speed;
    [SerializeField] private Text distance;

    private BikePlayer ghost;
    /// <summary>
    /// Course length taken in LoadData; shown instead of the ghost's own length once it reaches the
    /// last path.
    /// </summary>
    float roadToFinish;
    void Start()
    {
        if(RoomManager.mode != 4)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public void LoadData(BikePlayer ghost)
    {
        Debug.Log($"<color=lime>Ghost load data</color>");
        if (RoomManager.mode != 4)
        {
            gameObject.SetActive(false);
            return;
        }

        Debug.Log($"<color=lime>Ghost pass con</color>");
        gameObject.SetActive(true);
        // Stored even when null, in which case Update stays idle and no avatar or name is set.
        this.ghost = ghost;

        if (ghost)
        {
            roadToFinish = CourseDataEncoder.Instance.RealLengthCourse;
            SetAvatar();
            SetName();
        }

    }

    void SetAvatar()
    {
        Player player = ghost.controller.Player;

        var avatarId = ghost.IndexAvatar;

        var charStore = AssetModels.Instance.GetCharacterAvatarAsset(avatarId);

        // A non-empty icon URL is downloaded, cropped to 70 by 70 and not cached; without one, the
        // first entry of UserIconList is shown.
        if (!string.IsNullOrEmpty(player.iconUrl))
        {
            DownloadImageManager.Instance.LoadImage(player.iconUrl, (imgSprite, _) => { avatar.sprite = imgSprite; }
                , ImageAction.CROP, 70, 70, CacheType.None);
        }
        else
        {
            avatar.sprite = AssetModels.Instance.UserIconList[0];
        }
    }

    void SetName()
    {
        Player player = ghost.controller.Player;
        Name.text = player.name;
    }

    void Update()
    {
        if (ghost == null || PlayerManager.Instance == null || PlayerManager.Instance.LocalBiker == null)
            return;

        // Returns before any text is written while the model has no customPlayer, since the fade
        // step below needs its transform.
        if(ghost.modelPlayer.customPlayer == null)
            return;


        UpdateRoadLength(ghost.CurrentLength);
        // A negative gap, meaning the ghost is behind, is shown as 0 by UpdateDistanceWithPlayer.
        UpdateDistanceWithPlayer(ghost.CurrentLength - PlayerManager.Instance.LocalBiker.CurrentLength);

        // Reaching the last path index counts as finished: with 5 paths, IndexRoad 4 or more
        // overrides the length just written with roadToFinish.
        if (ghost.modelPlayer != null && CourseDataEncoder.Instance.paths.Count > 0 &&
            ghost.IndexRoad >= CourseDataEncoder.Instance.paths.Count - 1)
        {
            UpdateRoadLength(roadToFinish);
            UpdateSpeed(0);
        }
        else
        {
            UpdateSpeed(ghost.Speed);
        }


        // The fade runs only when the local player's model and its customPlayer exist.
        if (SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer != null &&
            SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.playerModel != null &&
            SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.playerModel.customPlayer != null)
        {
            UpdateAlphaByDistance(Vector3.Distance(ghost.modelPlayer.customPlayer.transform.position,
                SingletonMonoBehaviour<ListPlayerPanel>.Instance.localPlayer.playerModel.customPlayer.transform.position));
        }
    }

    // Set while the ghost is faded by distance, so full alpha is given back once, on return.
    private bool fadedByDistance;

    /// <summary>
    /// Fades the ghost over the last third of CurrentNormalDistance. For example, with 30: alpha is
    /// 1 at 20, 0.5 at 25 and 0 from 30 on. Back below 20 the ghost gets alpha 1 once.
    /// </summary>
    private void UpdateAlphaByDistance(float distance)
    {
        float distance1 = PlayerItem.CurrentNormalDistance / 3 * 2;
        float distance2 = PlayerItem.CurrentNormalDistance / 3;

        if (distance > distance1)
        {
            float currentAlpha = Mathf.Clamp01(1 - ((distance - distance1) / distance2));
            ghost.modelPlayer.SetAlpha(currentAlpha, true);
            fadedByDistance = true;
        }
        else if (fadedByDistance)
        {
            fadedByDistance = false;
            ghost.modelPlayer.SetAlpha(1f, true);
        }
    }

    private void UpdateRoadLength(float length)
    {
        // Below 1000 the value is shown in metres, with 0 as "0m" and 523.456 as "523.46m"; from
        // 1000 on it is divided down, so 2345 gives "2.35km".
        if (length < 1000)
        {
            if(length == 0)
            {
                roadPass.text = length.ToString("0") + "m";
            }
            else
            {
                roadPass.text = length.ToString("0.00") + "m";
            }
            return;
        }

        length /= 1000f;
        roadPass.text = length.ToString("0.00") + "km";
    }

    private void UpdateDistanceWithPlayer(float length)
    {
        // Clamping here means the Abs below never changes the value.
        if (length < 0)
            length = 0;

        float distanceUnsign = Mathf.Abs(length);

        if (distanceUnsign < 1000)
        {
            if(distanceUnsign == 0)
            {
                distance.text = "ゴーストまでの距離 " + distanceUnsign.ToString("0") + "m";
            }
            else
            {
                distance.text = "ゴーストまでの距離 " + distanceUnsign.ToString("0.00") + "m";
            }
            return;
        }

        distanceUnsign /= 1000f;
        distance.text = "ゴーストまでの距離  " + distanceUnsign.ToString("0.00") + "km";
    }


    private void UpdateSpeed(float length)
    {
       
        // Printed with default float formatting, without rounding.
        speed.text = $"{length}km/h";

    }
}
