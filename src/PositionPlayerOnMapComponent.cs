/*
 * Places a biker's marker on the altitude chart and, for the local biker, feeds the distance, time
 * and slope readouts. CreatePosition builds the marker from an overridable prefab under an
 * overridable parent. Update and LateUpdate do nothing until that marker exists. Update pushes
 * stats each frame and LateUpdate moves the marker by the biker's distance, and OnDestroy or
 * DestroyPos remove it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionPlayerOnMapComponent : MonoBehaviour {

    [SerializeField]
    protected BikePlayer bike;
    List<GeometryInfo> courseDatas = new List<GeometryInfo>();
    protected PosPlayerOnMapComponent myPosObj;
    private NewStatsComponent meterControl;
    private AltitudeStatsManager statsManager;
    private AltitudeChartUIComponent altitudeChartUIComponent;

    protected virtual void Start() {
        altitudeChartUIComponent = SingletonMonoBehaviour<AltitudeChartComponent>.Instance;
        meterControl = FindObjectOfType<NewStatsComponent>(true);
        statsManager = FindObjectOfType<AltitudeStatsManager>();
        courseDatas = bike.DataCourse.courseInfo.GeometryList;
    }

    /// <summary>
    /// With an icon URL, the marker's data is set in the download callback and the method returns
    /// early, so UpdateAvatar below runs only for a local biker without an icon URL.
    /// </summary>
    public virtual void CreatePosition() {
        PosPlayerOnMapComponent prefab = GetPrefab();
        PosPlayerOnMapComponent myPos = Instantiate(prefab, GetParent());
        myPosObj = myPos;

        // Set Icon
        CharacterAvatarAsset assets = AssetModels.Instance.GetCharacterAvatarAsset(bike.IndexAvatar);
        if (!string.IsNullOrWhiteSpace(bike.controller.Player.iconUrl)) {
            SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(bike.controller.Player.iconUrl, (imgSprite, _) => {
                myPos.SetData(bike.IsLocal, imgSprite, bike.MyColor);
            }, ImageAction.CROP, 70, 70, CacheType.None);
            return;
        } else {
            myPos.SetData(bike.IsLocal, assets.Logo, bike.MyColor);
        }

        if (bike.IsLocal) {
            myPos.UpdateAvatar(RuntimeData.user.info.iconId);
        }
    }

    public void UpdateAvatar(int indexAvatar) {
        
    }

    private void CalculateSlopeAngle() {
        meterControl.UpdateAngle(SingletonMonoBehaviour<CourseDataEncoder>.Instance.GetCorner(bike.IndexRoad));
    }

    protected virtual void Update() {
        if (myPosObj) {
            // Update local info

            if (
                  SingletonMonoBehaviour<PlayerManager>.Instance &&
                  SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker &&
                  !SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.isFinish
              ) {
                meterControl.UpdateRoadLength(SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.controller.Player.distance);
                float roadNeedToFinish = SingletonMonoBehaviour<CourseDataEncoder>.Instance.RealLengthCourse - SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.controller.Player.distance;
                meterControl.UpdateRoadNeedToFinish(roadNeedToFinish);
                meterControl.UpdateTimeToFinish(roadNeedToFinish, SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.Speed);
            }

            if (bike.IsLocal) {
                float newSpeed = meterControl.GetSpeed();

                if (statsManager) {
                    // Once the local biker finishes, the remaining altitude stats and the slope
                    // update stop.
                    if (SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.isFinish) {
                        return;
                    }
                    statsManager.updatePlayerStatPos(myPosObj.gameObject.GetComponent<RectTransform>().anchoredPosition.x);
                    // Takes the last geometry point's distance minus the distance at the current
                    // road index, then divides by 1000; for example, 12000 - 4500 = 7500 becomes
                    // 7.5.
                    float locRemaing = courseDatas[courseDatas.Count - 1].Distance - courseDatas[bike.IndexRoad].Distance;
                    locRemaing = locRemaing / 1000;
                    statsManager.SetPlayerRemainDistance(locRemaing);
                    statsManager.SetPlayerDistance(courseDatas[bike.IndexRoad].Distance / 1000f);

                    if (newSpeed > 0) {
                        // For example, 7.5 / 30 = 0.25, and times 60 that is 15. A speed of zero
                        // skips the update and leaves the previous remaining time in place.
                        float estimatedTime = locRemaing / newSpeed;
                        statsManager.SetTimeRemain(estimatedTime * 60);
                    }
                }

                CalculateSlopeAngle();
            }
        }
    }
    /// <summary>
    /// LateUpdate runs after every Update in the frame, and it places the marker from the biker's
    /// current distance.
    /// </summary>
    public void LateUpdate() {
        if (myPosObj) {
            Vector3 pos = SingletonMonoBehaviour<AltitudeChartComponent>.Instance.GetPositionOnMap(this.transform, bike.controller.Player.distance);
            myPosObj.transform.localPosition = pos;

            if(bike.IsLocal) {
                altitudeChartUIComponent.UpdateChart();
            }
        }
    }

    /// <summary>
    /// The marker is parented under the chart rather than under this object, so it has to be
    /// destroyed explicitly.
    /// </summary>
    protected virtual void OnDestroy() {
        if(myPosObj) {
            Destroy(myPosObj.gameObject);
        }
    }

    /// <summary>
    /// Subclasses can override this hook and GetParent to place the marker on a different chart.
    /// </summary>
    protected virtual PosPlayerOnMapComponent GetPrefab() {
        return SingletonMonoBehaviour<AltitudeChartComponent>.Instance.prefabPosPlayer;
    }

    protected virtual Transform GetParent() {
        return SingletonMonoBehaviour<AltitudeChartComponent>.Instance.GetParent();
    }

    public void UpdateAnimator(bool enable) {
        if(myPosObj) {
            myPosObj.UpdateAnimator(enable);
        }
    }

    public void DestroyPos() {
        if(myPosObj != null) {
            Destroy(myPosObj.gameObject);
        }
    }
}
