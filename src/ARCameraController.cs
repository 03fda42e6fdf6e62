/*
 * Drives the AR camera between an auto-rotate mode and four fixed offsets around its target, and
 * keeps a label and a rotating button icon in step with it. The CameraRotation component on the
 * main camera does the actual turning. This component moves that camera's local position, hands it
 * a yaw through SetProperties, and starts its RotateAR coroutine. It also listens to
 * RotationChange events and relabels as the yaw changes. In spectator mode, player-selection
 * events from GameController show or hide the UI based on the local biker's speed.
 */
using jp.co.galvivio.Application.RoomManagement;
using RBLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// This class purpose is to control default camera properties.
/// Class will control maximum camera angle and rotation.
/// </summary>
public class ARCameraController : MonoBehaviour
{
    [SerializeField] private GameObject activeUI;
    [SerializeField] private Button btnChangeAngle;
    [SerializeField] private Text txtCameraAngle;

    /// <summary>
    /// Fetched in Start from the main camera. Every other method dereferences it, so Start must run
    /// before any click, event or public call.
    /// </summary>
    private CameraRotation cameraRotation;
    private bool isLocalPlayerView;
    private bool autoRotate;
    private int btnClickCounter = 0;
    /// <summary>
    /// Position in the button cycle: 0 is auto-rotate and 1 to 4 are the fixed views set in
    /// RotateCamera(). Each click adds one, and 5 wraps back to 0.
    /// </summary>
    private int statusAuto = 0;

    /// <summary>
    /// Threshold for SetupAutoRotateBySpeed. A speed must exceed it strictly, so a speed of exactly
    /// 10 hides the UI.
    /// </summary>
    private float SPEED_FOR_CHANGE = 10.0f;
    /// <summary>
    /// One-shot flag, so the rear-view label from IsRearView is applied at most once per component
    /// lifetime.
    /// </summary>
    private bool showRearViewText = true;
    private const string AUTO_ROTATE_TEXT = "自動回転";
    private const string REAR_VIEW_TEXT = "後ろ";

    void Start()
    {
        cameraRotation = Camera.main.gameObject.GetComponent<CameraRotation>();
        activeUI.SetActive(true);
        // On non-360 courses the angle button is hidden and no handlers are wired, so only the
        // default yaw of 180 below applies.
        if (RuntimeData.courseInfo.isRace360)
        {
            if (btnChangeAngle)
            {
                // AddListener takes a parameterless action, so this binds the click overload, not
                // RotateCamera(bool).
                btnChangeAngle.onClick.AddListener(RotateCamera);
                cameraRotation.RotationChange += OnCameraRotation;
            }

            RotateCamera(true);
        }
        else
        {
            if (btnChangeAngle) btnChangeAngle.SetActive(false);
        }
        cameraRotation.ResetAngle(cameraRotation.FRONT_ANGLE);
        cameraRotation.SetProperties(180, RoomManager.mode == RoomManager.RoomMode.Spectator);
        txtCameraAngle.text = AUTO_ROTATE_TEXT;
        GameController.Instance.OnSelectPlayer += UpdateSelectedPlayer;
    }

    /// <summary>
    /// Click handler. Starting from auto mode, clicks 1 to 4 place the camera at local (0,0,1.5)
    /// with yaw 180, (-1.5,0,0) with yaw 90, (0,0,-1.5) with yaw 0 and (1.5,0,0) with yaw 270.
    /// Click 5 wraps to 0 and restarts auto rotation from (0,0,1.5).
    /// </summary>
    private void RotateCamera()
    {
        statusAuto++;
        if (statusAuto==5)
        {
            statusAuto = 0;
            txtCameraAngle.text = AUTO_ROTATE_TEXT;
            cameraRotation.rotate = -1;
            autoRotate = true;
            cameraRotation.transform.localPosition = new Vector3(0, 0, 1.5f);
            cameraRotation.SetProperties(180, RoomManager.mode == RoomManager.RoomMode.Spectator);
            RotateCamera(true);
        }
        else
        {
            autoRotate = false;
            // StopAutoRotate acts only when statusAuto is 1. The camera's own auto rotation is
            // therefore stopped on the first click out of auto mode, and later clicks skip it.
            StopAutoRotate();
        }
        if (cameraRotation.IsRearView&& showRearViewText)
        {
            txtCameraAngle.text = REAR_VIEW_TEXT;
            showRearViewText = false;
        }
        // Skipped right after a wrap to 0, because the restarted RotateAR coroutine then drives
        // the pose.
        if (!autoRotate)
        {
            Vector3 ve3 = cameraRotation.transform.localPosition;
            int angle = 0;
            switch (statusAuto)
            {
                case 0:
                   
                    angle = 180;                   
                    break;
                case 1:
                     
                    txtCameraAngle.text = REAR_VIEW_TEXT;
                    angle = 180;
                    ve3.x = 0;
                    ve3.z = 1.5f;
                    ve3.y = 0;
                    break;
                case 2:

                    txtCameraAngle.text = "右";
                    ve3.x = -1.5f;
                    ve3.z = 0;
                    ve3.y = 0;
                    angle = 90;                 
                    break;
                case 3:
                    txtCameraAngle.text = "前";
                    ve3.x = 0;
                    ve3.y = 0;
                    ve3.z = -1.5f;
                    angle = 0;                  
                    break;
                case 4:
                    txtCameraAngle.text = "左";
                    ve3.x = 1.5f;
                    ve3.z = 0;
                    ve3.y = 0;
                    angle = 270;
                    break;
                default:
                    break;
            }
            cameraRotation.transform.localPosition = ve3;
            cameraRotation.SetProperties(angle, RoomManager.mode == RoomManager.RoomMode.Spectator);
            // Tilts the button icon to match the yaw using z = -((angle + 90) % 360). For example,
            // 90 gives -180, 270 gives 0 and 0 gives -90.
            btnChangeAngle.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -((angle + 90) % 360)));
        }
    }
    
    /// <summary>
    /// Handler for CameraRotation.RotationChange. It keeps the button icon and label following the
    /// live yaw, including during auto rotation.
    /// </summary>
    private void OnCameraRotation(float angle)
    {
        // A single +360 maps -90 to 270, but values below -360 stay negative.
        if (angle < 0)
        {
            angle += 360;
        }

        btnChangeAngle.transform.rotation = Quaternion.Euler(new Vector3(0, 0, -((angle + 90) % 360)));

        if (btnClickCounter == 4)
        {
            return;
        }

        // The int cast truncates, so 90.7 still hits case 90 and 360 becomes 0. Any angle that
        // isn't exactly 90, 180 or 270 after truncation takes the default branch.
        int curAngle = (int)angle % 360;
        Debug.Log(angle + "     " + curAngle);
        switch (curAngle)
        {
            case 90:
                // Labels change here only outside auto mode, that is, when statusAuto is not 0.
                if (statusAuto!=0)
                {
                    txtCameraAngle.text = "左";
                }          
                Debug.Log(string.Format("Camera Angle {0}", curAngle));
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
            case 180:
                if (statusAuto != 0)
                {
                    txtCameraAngle.text = "前";
                }             
                Debug.Log(string.Format("Camera Angle {0}", curAngle));
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
            case 270:
                if (statusAuto != 0)
                {
                    txtCameraAngle.text = "右";
                }                
                Debug.Log(string.Format("Camera Angle {0}", curAngle));
                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
            default:
                if (statusAuto != 0 )
                {
                    txtCameraAngle.text = REAR_VIEW_TEXT;
                }              
                Debug.Log(string.Format("Camera Angle {0}", curAngle));
                // In auto mode this replaces the label with the auto-rotate text on every angle
                // outside the three cardinal cases.
                if (autoRotate)
                {
                    txtCameraAngle.text = AUTO_ROTATE_TEXT;
                }

                activeUI.transform.localPosition = Vector3.zero;
                activeUI.transform.localScale = Vector3.one;
                break;
        }
    }

    /// <summary>
    /// Handler for GameController.OnSelectPlayer. In spectator mode a non-local selection leaves
    /// isLocalPlayerView as it was.
    /// </summary>
    private void UpdateSelectedPlayer(bool isLocalPlayer, string name)
    {
        if (isLocalPlayer)
        {
            isLocalPlayerView = true;
            if (RoomManager.mode == RoomManager.RoomMode.Spectator)
            {
                SetupAutoRotateBySpeed(PlayerManager.Instance.LocalBiker.Speed);
                return;
            }
        }
        else
        {
            if (RoomManager.mode != RoomManager.RoomMode.Spectator)
            {
                isLocalPlayerView = false;
            }
        }
    }

    private void Update()
    {
    }
    /// <summary>
    /// Only sets the autoRotate flag and toggles the UI; it starts no coroutine.
    /// </summary>
    private void SetupAutoRotateBySpeed(float speed)
    {
        if (speed > SPEED_FOR_CHANGE)
        {
            autoRotate = true;
            activeUI.SetActive(true);
        }
        else
        {
            autoRotate = false;
            activeUI.SetActive(false);
        }
    }

    private void UpdateAutoRotateBySpeed(float speed)
    {
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so it stops if this GameObject is deactivated or
    /// destroyed.
    /// </summary>
    private void RotateCamera(bool isAuto)
    {
        autoRotate = isAuto;
        StartCoroutine(cameraRotation.RotateAR(isAuto));
    }

    public void AutoRotate()
    {
        // Acts only in auto mode (statusAuto 0), and sets rotate to 0 after the camera's
        // AutoRotate call.
        if (statusAuto == 0)
        {
            cameraRotation.AutoRotate();
            cameraRotation.rotate = 0;
        }
    }

    public void StopAutoRotate()
    {
        if (statusAuto == 1)
        {
            cameraRotation.StopAutoRotate();
        }
    }

    private void OnDestroy()
    {
        // Unity's null check skips the unsubscribe if GameController was destroyed first, as can
        // happen during scene teardown.
        if (GameController.Instance)
        {
            GameController.Instance.OnSelectPlayer -= UpdateSelectedPlayer;
        }
    }
}
