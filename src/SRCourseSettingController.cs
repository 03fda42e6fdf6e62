/*
 * Runs a share-ride course settings form: title, description, thumbnail, minimum and maximum
 * participants, start date and time, voice chat, and a popup for rank scoring. Listeners wired in
 * Awake and Start mostly call ChangeValue to enable the create button. Rank popup input is
 * validated by CheckRankConfig and stored in rankConfigCache on save, and closing without saving
 * rebuilds the popup from that cache. A picked image is decoded, resampled and held as JPG bytes
 * until UploadShareRideThumbnail turns it into thumbnailImageUrl. Outside code reads the form
 * through the public getters and checks, and SetupDataSR fills it from an existing hosted share
 * ride.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System;
using DG.Tweening;
using Networking;
using static Networking.Api;
using RBLib;
using UI.Dates;
using UniRx.Async;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SRCourseSettingController : MonoBehaviour
{
    [Header("ShareRideInfo")]
    [SerializeField] private InputField title;
    [SerializeField] private InputField description;
    [SerializeField] private Image imgThumbnail;
    /// <summary>
    /// Not serialized; Start looks it up in the scene with FindObjectOfType.
    /// </summary>
    private SharerideImagePicker imgThumbnailPicker;
    [SerializeField] private Dropdown min;
    [SerializeField] private Dropdown max;
    [SerializeField] private Text txtMin;
    [SerializeField] private Text txtMax;
    [SerializeField] private Text txtDate;
    [SerializeField] private Button btnCreateCourse;
    /// <summary>
    /// Its value is minutes since midnight: SetStartDate passes Hour * 60 + Minute, and GetDate
    /// splits CurrentValue back into hours and minutes.
    /// </summary>
    [SerializeField] private DateTimePicker Time;
    [SerializeField] private DatePicker Date;
    [SerializeField] private Button btnBackToSelectCourse;
    [SerializeField] private Button btnChangeMap;
    [SerializeField] private Button btnUploadImg;
    /// <summary>
    /// URL of the thumbnail. The back and change-map buttons clear it, SetupDataSR and
    /// UploadShareRideThumbnail set it, and GetThumbnailUrl and ThumbnailFormatCheck read it.
    /// </summary>
    [SerializeField] private string thumbnailImageUrl;
    [SerializeField] private Toggle toggleVoiceChat;
    [SerializeField] private Text txtVoiceChat;

    [Header("PopupSetupRank")]
    [SerializeField] private GameObject popupRankPoint;
    [SerializeField] private InputField participatePoint;
    [SerializeField] private InputField TimeLimit;
    [SerializeField] private InputField TimeLimitPoint;
    [SerializeField] private Dropdown positionPoint;
    [SerializeField] private Button btnClosePopup;
    [SerializeField] private Button btnOpenPopup;
    [SerializeField] private Button btnSaveConfig;
    [SerializeField] private Toggle dropdownChecker;
    /// <summary>
    /// Set to false when the rank popup opens and to true after a save that passes validation.
    /// </summary>
    bool _isDataRankSet = false;

    [Header("WarningBox")]
    [SerializeField] private SRCourseSettingWarning titleWarning;
    [SerializeField] private SRCourseSettingWarning titleEmptyWarning;
    [SerializeField] private SRCourseSettingWarning descriptionWarning;
    [SerializeField] private SRCourseSettingWarning descriptionEmptyWarning;
    [SerializeField] private SRCourseSettingWarning thumbnailWarning;
    [SerializeField] private SRCourseSettingWarning thumbnailSizeWarning;
    [SerializeField] private SRCourseSettingWarning startDateWarning;
    [SerializeField] private SRCourseSettingWarning startTimeWarning;
    [SerializeField] private SRCourseSettingWarning maxParticipantWarning;
    [SerializeField] private SRCourseSettingWarning minParticipantWarning;
    [SerializeField] private SRCourseSettingWarning minOverMaxParticipantWarning;
    [SerializeField] private SRCourseSettingWarning participantPointEmptyWarning;
    [SerializeField] private SRCourseSettingWarning participantPointValueWarning;
    [SerializeField] private SRCourseSettingWarning timeLimitEmptyWarning;
    [SerializeField] private SRCourseSettingWarning timeLimitValueWarning;
    [SerializeField] private SRCourseSettingWarning timeLimitConfigWarning;
    [SerializeField] private SRCourseSettingWarning timeLimitPointConfigWarning;
    [SerializeField] private SRCourseSettingWarning timeLimitPointEmptyWarning;
    [SerializeField] private SRCourseSettingWarning timeLimitPointValueWarning;

    public UnityAction OnClickReSelectCourse;
    /// <summary>
    /// Selected start date; GetDate combines it with the time picker value.
    /// </summary>
    private int year, month, day;
    /// <summary>
    /// Set by GetImageUrl from the raw file size, reset in OnEnable, and reported by
    /// ThumbnailToBigCheck.
    /// </summary>
    private bool isThumbnailToBig = false;
    /// <summary>
    /// Guards InitDropDown so options and listeners are added once, even though both Awake and
    /// SetupDataSR call it.
    /// </summary>
    private bool isInitDropDown;
    /// <summary>
    /// JPG bytes of the last picked and resampled image. Null means there is nothing new to upload.
    /// </summary>
    private byte[] thumbnailData;
    /// <summary>
    /// Rank scoring settings; targetTime is in seconds, as produced by GetTargetTime.
    /// </summary>
    public struct RankConfig
    {
        public int scoreBonusOnFinish;
        public int targetTime;
        public int scoreBonusOnTargetTime;
        public bool isBonusScoreByPosition;
        public RankConfig(int _scoreBonusOnFinish, int _targetTime, int _scoreBonusOnTargetTime, bool _isBonusScoreByPosition)
        {
            scoreBonusOnFinish = _scoreBonusOnFinish;
            targetTime = _targetTime;
            scoreBonusOnTargetTime = _scoreBonusOnTargetTime;
            isBonusScoreByPosition = _isBonusScoreByPosition;
        }
        /// <summary>
        /// RankConfig is a struct, so calling this on the rankConfigCache field updates the stored
        /// value in place. GetRankConfig hands out a copy.
        /// </summary>
        public void setData(int _scoreBonusOnFinish, int _targetTime, int _scoreBonusOnTargetTime, bool _isBonusScoreByPosition)
        {
            scoreBonusOnFinish = _scoreBonusOnFinish;
            targetTime = _targetTime;
            scoreBonusOnTargetTime = _scoreBonusOnTargetTime;
            isBonusScoreByPosition = _isBonusScoreByPosition;
        }
    }
    /// <summary>
    /// Last saved rank configuration, starting at all zeros. The popup view is restored from it
    /// when closed without saving.
    /// </summary>
    private RankConfig rankConfigCache = new RankConfig { scoreBonusOnFinish = 0, targetTime = 0, scoreBonusOnTargetTime = 0, isBonusScoreByPosition = false };
    private void Awake() 
    {
        InitDropDown();
    }
    /// <summary>
    /// Fills both dropdowns with "2" through "20", so option index i means i + 2 participants. The
    /// listeners copy the selected caption into txtMin or txtMax, which the getters and
    /// MinMaxJoinCheck later parse.
    /// </summary>
    private void InitDropDown()
    {
        if (isInitDropDown)
        {
            return;
        }

        isInitDropDown = true;

        min.ClearOptions();
        max.ClearOptions();
        min.AddOptions(createItems(2f, 20f, 1));
        max.AddOptions(createItems(2f, 20f, 1));

        min.onValueChanged.AddListener(a =>
        {
            ChangeValue();
            ChangeMinValue();
        });
        max.onValueChanged.AddListener(a =>
        {
            ChangeValue();
            ChangeMaxValue();
        });
    }

    public bool IsChangeMap { get; set; }
    private void Start()
    {
        // Going back only discards the thumbnail. Changing the map also sets IsChangeMap and
        // notifies OnClickReSelectCourse.
        btnBackToSelectCourse.onClick.AddListener(() =>
        {
            thumbnailData = null;
            thumbnailImageUrl = string.Empty;
        });
        btnChangeMap.onClick.AddListener(() =>
        {
            IsChangeMap = true;
            thumbnailData = null;
            thumbnailImageUrl = string.Empty;
            OnClickReSelectCourse?.Invoke();
        });

        imgThumbnailPicker = FindObjectOfType<SharerideImagePicker>();
        btnUploadImg.onClick.AddListener(() =>
        {
            // The picker reports the chosen file path to GetThumbnailFromFile.
            imgThumbnailPicker.CallImagePicker(GetThumbnailFromFile);
        });

        title.onSubmit.AddListener(res => ChangeValue());
        description.onSubmit.AddListener(res => ChangeValue());
        toggleVoiceChat.onValueChanged.AddListener(ChangeVoiceChat);
        Time.OnValueSubmited += ChangeValue;
        // Opening the popup hides old rank warnings and marks the rank data as not yet saved.
        btnOpenPopup.onClick.AddListener(() => 
        {
            HideAllRankConfigWarning();
            StartCoroutine(FadeController.Instance.ScreenFadeIn(popupRankPoint, 0, null, true));
            _isDataRankSet = false;
        });
        // ResetRankConfigView runs after the fade, so edits made without saving are replaced by
        // the cached values.
        btnClosePopup.onClick.AddListener(() => StartCoroutine(FadeController.Instance.ScreenFadeOut(popupRankPoint, true, 0, () => ResetRankConfigView(), true)));
        // Validation runs first. On failure the popup stays open with its warnings shown.
        // Otherwise the popup fades out, the view is stored in the cache and the create button is
        // enabled.
        btnSaveConfig.onClick.AddListener(() => 
        {
            HideAllRankConfigWarning();
            if(false == CheckRankConfig())
            {
                return;
            }
            StartCoroutine(FadeController.Instance.ScreenFadeOut(popupRankPoint, true, 0, null, true));
            SetRankConfig();
            ChangeValue();
            _isDataRankSet = true;
        });

        // The checker toggle mirrors whether option 1 (bonus by position) is selected.
        positionPoint.onValueChanged.AddListener((int val) => {dropdownChecker.isOn = val == 1;});
        // Removes a leading minus sign, e.g. "-5" becomes "5", so the point fields hold
        // non-negative numbers.
        participatePoint.onValueChanged.AddListener((string txt) => 
        {
            if(txt.Length > 0 && txt[0] == '-') {participatePoint.text = txt.Remove(0, 1);}
        });
        TimeLimitPoint.onValueChanged.AddListener((string txt) => 
        {
            if(txt.Length > 0 && txt[0] == '-') {TimeLimitPoint.text = txt.Remove(0, 1);}
        });
    }

    private void HideAllRankConfigWarning() 
    {
        participantPointEmptyWarning.DisableWarningBox();
        participantPointValueWarning.DisableWarningBox();
        timeLimitEmptyWarning.DisableWarningBox();
        timeLimitValueWarning.DisableWarningBox();
        timeLimitConfigWarning.DisableWarningBox();
        timeLimitPointConfigWarning.DisableWarningBox();
        timeLimitPointEmptyWarning.DisableWarningBox();
        timeLimitPointValueWarning.DisableWarningBox();
    }

    /// <summary>
    /// Accepts only HH:MM:SS with hours 00 to 23 and minutes and seconds 00 to 59. For example
    /// "23:59:59" passes, while "24:00:00" and "1:00:00" fail. On failure the field is reset to
    /// "00:00:00" as a side effect.
    /// </summary>
    private bool TimeFormatValidate()
    {
        string pattern = @"^(?:[01]\d|2[0-3]):[0-5]\d:[0-5]\d$";
        if(true == Regex.Match(TimeLimit.text, pattern, RegexOptions.IgnoreCase).Success)
        {
            return true;
        }
        TimeLimit.text = "00:00:00";
        return false;
    }
    /// <summary>
    /// Runs every check without returning early, so all relevant warnings appear together, and
    /// empty fields are refilled with defaults. The target-time pairing check runs only after the
    /// format passes, because GetTargetTime splits on ':' and parses exactly three parts.
    /// </summary>
    private bool CheckRankConfig() 
    {
        bool result = true;
        if(true == string.IsNullOrWhiteSpace(participatePoint.text))
        {
            participantPointEmptyWarning.ShowWarningBox();
            participatePoint.text = "0";
            result = false;
        }
        else if(long.Parse(participatePoint.text) < 0)
        {
            participantPointValueWarning.ShowWarningBox();
            result = false;
        }
        if(true == string.IsNullOrWhiteSpace(TimeLimit.text))
        {
            timeLimitEmptyWarning.ShowWarningBox();
            TimeLimit.text = "00:00:00";
            result = false;
        }
        if(true == string.IsNullOrWhiteSpace(TimeLimitPoint.text))
        {
            timeLimitPointEmptyWarning.ShowWarningBox();
            TimeLimitPoint.text = "0";
            result = false;
        }
        else if(long.Parse(TimeLimitPoint.text) < 0)
        {
            timeLimitPointValueWarning.ShowWarningBox();
            result = false;
        }       
        if(false == TimeFormatValidate())
        {
            timeLimitValueWarning.ShowWarningBox();
            result = false;
        }
        else 
        {
            Debug.Log($"Text time: {TimeLimit.text}");
            if(false == checkTargetTimeCondition())
            {
                // A zero time paired with nonzero points shows the time warning. A nonzero time
                // paired with zero points shows the point warning.
                if(GetTargetTime() == 0)
                {
                    timeLimitConfigWarning.ShowWarningBox();
                }
                else
                {
                    timeLimitPointConfigWarning.ShowWarningBox();
                }
                result = false;
            }
        }
        return result;
    }
    /// <summary>
    /// Passes when time and points are both zero or both nonzero. For example "00:10:00" with 0
    /// points fails. This relies on CheckRankConfig having already refilled an empty point field
    /// with "0".
    /// </summary>
    private bool checkTargetTimeCondition() 
    {
        long pointTLValue = long.Parse(TimeLimitPoint.text);
        if(GetTargetTime() == 0 && pointTLValue == 0)
        {
            return true;
        }
        if(GetTargetTime() != 0 && pointTLValue != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each time the form is shown, any picked image and its size flag are dropped.
    /// thumbnailImageUrl is kept.
    /// </summary>
    private void OnEnable()
    {
        isThumbnailToBig = false;
        thumbnailData = null;
    }

    /// <summary>
    /// Resets both the popup view and the cache to zeros.
    /// </summary>
    public void ClearRankSetup() 
    {
        participatePoint.text = "0";
        TimeLimit.text = "00:00:00";
        TimeLimitPoint.text = "0";
        positionPoint.value = 0;
        rankConfigCache.setData(0,0,0, false);
    }

    /// <summary>
    /// Inverse of SetRankConfig: the cached seconds are formatted back to HH:MM:SS, and
    /// bonus-by-position maps to dropdown index 1.
    /// </summary>
    private void ResetRankConfigView()
    {
        participatePoint.text = rankConfigCache.scoreBonusOnFinish.ToString();
        TimeLimit.text = TimeFormat(rankConfigCache.targetTime);
        TimeLimitPoint.text = rankConfigCache.scoreBonusOnTargetTime.ToString();
        positionPoint.value = rankConfigCache.isBonusScoreByPosition ? 1 : 0;
    }

    /// <summary>
    /// Expects the fields to have passed CheckRankConfig so they parse. Any nonzero dropdown index
    /// counts as bonus by position.
    /// </summary>
    public void SetRankConfig()
    {
        rankConfigCache.setData(int.Parse(participatePoint.text), GetTargetTime(), int.Parse(TimeLimitPoint.text), positionPoint.value != 0);
    }

    /// <summary>
    /// Converts HH:MM:SS to seconds, e.g. "01:02:03" gives 3600 + 120 + 3 = 3723.
    /// </summary>
    private int GetTargetTime()
    {
        string[] arrTime = TimeLimit.text.Split(':');
        return int.Parse(arrTime[0]) * 3600 + int.Parse(arrTime[1]) * 60 + int.Parse(arrTime[2]);
    }

    /// <summary>
    /// Seconds back to HH:MM:SS, e.g. 3723 gives hours 1, minutes 62 - 60 = 2, seconds 3723 - 3720
    /// = 3, so "01:02:03".
    /// </summary>
    private string TimeFormat(int value)
    {   
        int hours = value / 3600;
        int minutes = (value / 60) - (hours * 60);
        int seconds = value - (hours * 3600 + minutes * 60);
        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }

    public void SetupBtnChangeMap(bool isShow)
    {
        btnChangeMap.SetActive(isShow);
    }

    public RankConfig GetRankConfig()
    {
        return rankConfigCache;
    }
    private void ChangeMinValue()
    {
        txtMin.text = min.captionText.text;
    }

    private void ChangeMaxValue()
    {
        txtMax.text = max.captionText.text;
    }

    /// <summary>
    /// Called after nearly every edit, so any change makes the create button usable.
    /// </summary>
    private void ChangeValue()
    {
        btnCreateCourse.interactable = true;
    }
    /// <summary>
    /// Inclusive of max, with each value rounded to one decimal. With (2, 20, 1) it yields 19
    /// strings, "2" through "20".
    /// </summary>
    private List<string> createItems(float min, float max, float step)
    {
        List<string> num = new List<string>();
        for (float i = min; i <= max; i += step)
        {
            num.Add(Math.Round(i, 1, MidpointRounding.AwayFromZero).ToString());
        }
        return num;
    }

    /// <summary>
    /// Old bytes are cleared first, so nothing stale is uploaded while the new image loads. The
    /// load runs without being awaited.
    /// </summary>
    private void GetThumbnailFromFile(string path)
    {
        Debug.LogError("UploadThumbnail: " + path);
        thumbnailData = null;
        GetImageUrl(path).Forget();
    }

    /// <summary>
    /// An empty path, such as when no image was chosen, leaves everything unchanged.
    /// </summary>
    private async UniTask GetImageUrl(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            byte[] data = File.ReadAllBytes(path);
            Debug.Log(string.Format("IMG Size : {0}, to mb base2: {1} , to mb base 10: {2}", data.Length, data.Length / Math.Pow(1024, 2), data.Length / Math.Pow(10, 6)));
            Texture2D decodeTexture;
            // HEIC files on iOS and all files on Android are loaded through NativeGallery with a
            // maximum size of 8192. Other cases decode the raw bytes with rotation correction.
            if (Path.GetExtension(path).ToLowerInvariant() == ".heic" &&
                RuntimeData.RuntimePlatform == Platforms.iOS)
            {
                //Load raw texture for .heic file
                decodeTexture = NativeGallery.LoadImageAtPath(path, 8192, false, true, false);
            }
            else if (RuntimeData.RuntimePlatform == Platforms.Android)
            {
                decodeTexture = NativeGallery.LoadImageAtPath(path, 8192, false, true, false);
            }
            else
            {
                decodeTexture = ImagePicker.LoadTextureCorrectRotation(data);
            }

            // The decoded source is destroyed right after resampling to 684x526. Only the
            // resampled texture is kept for the preview sprite and the JPG bytes.
            var resampledTexture = TextureTools.ResampleAndCrop(decodeTexture, 684, 526);
            DestroyImmediate(decodeTexture);
            thumbnailData = resampledTexture.EncodeToJPG();
            // The 5 MB limit uses decimal megabytes on iOS and Mac and binary ones elsewhere. A
            // 5,100,000-byte file is 5.1 MB and too big on iOS, but is 4.86 MiB and allowed on
            // Android.
            if(RuntimeData.RuntimePlatform == Platforms.iOS || RuntimeData.RuntimePlatform == Platforms.Mac)
            {
                isThumbnailToBig = data.Length / Math.Pow(10, 6) > 5 ? true : false ;
            }
            else
            {
                isThumbnailToBig = data.Length / Math.Pow(1024, 2) > 5 ? true : false ;
            }
            
            // An oversized image is still previewed and its bytes are kept, but a warning is shown
            // and the create button is not enabled.
            if (isThumbnailToBig)
            {
                imgThumbnail.sprite = SpriteFromTexture2D(resampledTexture);
                thumbnailSizeWarning.ShowWarningBox();
            }
            else
            {
                thumbnailSizeWarning.DisableWarningBox();
                imgThumbnail.sprite = SpriteFromTexture2D(resampledTexture);
                ChangeValue();
            }
        }
    }

    /// <summary>
    /// Does nothing when no new image was picked, keeping any URL set by SetupDataSR. Otherwise the
    /// URL is cleared first, so a null upload result leaves it empty.
    /// </summary>
    public async UniTask UploadShareRideThumbnail()
    {
        if (thumbnailData == null)
        {
            return;
        }
        thumbnailImageUrl = string.Empty;
        var uploadUrl = await Images.UploadImage(thumbnailData, "course.jpg");
        if (uploadUrl != null)
        {
            Debug.Log($" upload url is: {uploadUrl}");
            thumbnailImageUrl = uploadUrl;
        }
    }

    private Sprite SpriteFromTexture2D(Texture2D texture)
    {
        if (texture == null) return null;
        // Full-texture sprite with a centered pivot at 100 pixels per unit.
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
    }

    private void ChangeVoiceChat(bool isVoiceChat)
    {
        // Updates the on/off label for the toggle state, then enables the create button.
        txtVoiceChat.text = isVoiceChat == false ? "なし" : "あり";
        ChangeValue();
    }
    public void ShowBackToSelectBtn()
    {
        btnBackToSelectCourse.SetActive(true);
    }
    public void HideBackToSelectBtn()
    {
        btnBackToSelectCourse.SetActive(false);
    }
    public string GetTitle()
    {
        return title.text;
    }
    public string GetDescription()
    {
        return description.text;
    }
    public string GetThumbnailUrl()
    {
        return thumbnailImageUrl;
    }
    public string GetStartDate()
    {
        return GetDate();
    }

    /// <summary>
    /// Changes only the calendar date; the time picker keeps its value.
    /// </summary>
    public void UpdateDate(DateTime newDate)
    {
        year = newDate.Year;
        month = newDate.Month;
        day = newDate.Day;
        ShowDate();
        ChangeValue();
    }

    /// <summary>
    /// Sets both the date and the time of day, dropping seconds. Unlike UpdateDate, it does not
    /// enable the create button.
    /// </summary>
    private void SetStartDate(DateTime setDate)
    {
        year = setDate.Year;
        month = setDate.Month;
        day = setDate.Day;
        var minute = setDate.Hour * 60 + setDate.Minute;
        ShowDate();
        Time.UpdateValue(minute);
    }
    private void ShowDate()
    {
        txtDate.text = $"{year}/{month}/{day}";
    }
    /// <summary>
    /// Builds a local date and time from the stored day and the picker, then converts it to UTC
    /// with a trailing Z. For example, a picker value of 615 gives 10:15 local time before
    /// conversion.
    /// </summary>
    private string GetDate()
    {
        var hour = Time.CurrentValue / 60;
        var minute = Time.CurrentValue % 60;

        DateTime realDate = new DateTime(year, month, day, hour, minute, 0);
        realDate = realDate.ToUniversalTime();
        return realDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
    }

    /// <summary>
    /// Parses the label text, which the dropdown listeners or CleanField keep numeric.
    /// </summary>
    public int GetMaxParticipant()
    {
        return int.Parse(txtMax.text);
    }

    public int GetMinParticipant()
    {
        return int.Parse(txtMin.text);
    }

    public bool GetVoiceChatStt()
    {
        return toggleVoiceChat.isOn;
    }
    
    public void ResetInput()
    {
        CleanField();
        thumbnailImageUrl = string.Empty;
        SetTodayDate();
    }

    /// <summary>
    /// The start time defaults to six minutes from now, just over the five-minute minimum in
    /// StartTimeCheck. The calendar is set to today and a day click is simulated so it refreshes.
    /// </summary>
    public void SetTodayDate()
    {
        var today = DateTime.Now.ToLocalTime();
        SetStartDate(today.AddMinutes(6));
        Date.SelectedDate = DateTime.Now.ToLocalTime();
        Date.DayButtonClicked(Date.SelectedDate);
    }

    /// <summary>
    /// Selects the option whose text matches. If none matches, an error is logged and the current
    /// selection is left as it is.
    /// </summary>
    private void SetDropdownValue(Dropdown dropdown, string value)
    {
        int valueIndex = dropdown.options.FindIndex((option) => option.text == value.ToString());
        if (valueIndex != -1)
        {
            dropdown.value = valueIndex;
            dropdown.RefreshShownValue();
        }
        else
        {
            Debug.LogError("Value = " + value + " not found in Dropdown " + dropdown.name + " options.");
        }
    }
    /// <summary>
    /// InitDropDown is guarded, so calling it here ensures the options exist before
    /// SetDropdownValue searches them.
    /// </summary>
    public void SetupDataSR()
    {
        InitDropDown();
        var currentData = RuntimeData.hostedShareRide;
        title.text = currentData.title;
        description.text = currentData.description;
        // Setting a dropdown fires its listener, which updates the caption text and enables the
        // create button, but only when the index changes, so the captions are copied below too.
        SetDropdownValue(max, currentData.maxPlayer.ToString());
        SetDropdownValue(min, currentData.minPlayer.ToString());
        ChangeMaxValue();
        ChangeMinValue();
        txtVoiceChat.text = currentData.isActiveVoiceChat == false ? "なし" : "あり";
        toggleVoiceChat.isOn = currentData.isActiveVoiceChat;
        thumbnailImageUrl = currentData.thumbnailUrl;
        // The cache is loaded from the share ride first, then the popup view is rebuilt from it.
        rankConfigCache.setData(currentData.ScoreBonusOnFinish, currentData.TargetTime,
                        currentData.ScoreBonusOnTargetTime, currentData.isBonusScoreByPosition);
        ResetRankConfigView();

        Debug.LogError("currentData.startAt: " + currentData.startAt);
        // startAt is parsed and converted to local time for both the time picker and the calendar.
        SetStartDate(DateTime.Parse(currentData.startAt).ToLocalTime());
        Date.SelectedDate = DateTime.Parse(currentData.startAt).ToLocalTime();
        Date.DayButtonClicked(Date.SelectedDate);
        // Loads the stored thumbnail cropped to 732x732. The callback ignores the result if the
        // user has since replaced the thumbnail URL.
        SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(thumbnailImageUrl,
        (imgSprite, objects) =>
        {
            //Prevent if user change share ride img.
            if (currentData.thumbnailUrl != thumbnailImageUrl)
            {
                return;
            }
            if (imgSprite != null)
            {
                imgThumbnail.sprite = imgSprite;
            }
            else
            {
                imgThumbnail.sprite = null;
            }
        }, new object[] { ImageAction.CROP, 732, 732, CacheType.Temp });
    }

    /// <summary>
    /// Shows the focused share ride's thumbnail and falls back to its course image when that fails.
    /// Both are cropped to 580x370.
    /// </summary>
    private void DownloadImage()
    {
        SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(RuntimeData.currentFocusShareRide.thumbnailUrl,
        (imgSprite, objects) =>
        {
            Debug.Log("Get img     " + RuntimeData.currentFocusShareRide.thumbnailUrl);
            if (imgSprite != null)
            {
                imgThumbnail.sprite = imgSprite;
            }
            else
            {
                SingletonMonoBehaviour<DownloadImageManager>.Instance.LoadImage(RuntimeData.currentFocusShareRide.course.imageUrl,
                (imgSprite1, objects1) =>
                {
                    Debug.Log("Get img     " + RuntimeData.currentFocusShareRide.course.imageUrl);
                    if (imgSprite1 != null)
                    {
                        imgThumbnail.sprite = imgSprite1;
                    }
                    else
                    {
                        imgThumbnail.sprite = null;
                    }
                }, new object[] { ImageAction.CROP, 580, 370, CacheType.Temp });
            }
        }, new object[] { ImageAction.CROP, 580, 370, CacheType.Temp });
    }

    /// <summary>
    /// Returns true when the title or description is blank, so true means invalid. Each blank field
    /// shows its own warning. The IsNullOrEmpty tests are already covered by IsNullOrWhiteSpace.
    /// </summary>
    public bool FieldCheck()
    {
        if (string.IsNullOrWhiteSpace(title.text) || string.IsNullOrEmpty(title.text))
        {
            Debug.Log("____TEST CREATE FALSE TITLE");
            titleEmptyWarning.ShowWarningBox();
        }
        if (string.IsNullOrWhiteSpace(description.text) || string.IsNullOrEmpty(description.text))
        {
            Debug.Log("____TEST CREATE FALSE DES");
            descriptionEmptyWarning.ShowWarningBox();
        }
        var result = string.IsNullOrWhiteSpace(title.text) ||
                    string.IsNullOrWhiteSpace(description.text) ||
                    string.IsNullOrEmpty(title.text) ||
                    string.IsNullOrEmpty(description.text);
        return result;
    }
    /// <summary>
    /// Returns true when the last picked file was over the size limit, and shows the warning again.
    /// </summary>
    public bool ThumbnailToBigCheck()
    {
        if (isThumbnailToBig)
        {
            thumbnailSizeWarning.ShowWarningBox();
        }
        return isThumbnailToBig;
    }
    /// <summary>
    /// Hides the main form warnings. Rank popup warnings are handled separately by
    /// HideAllRankConfigWarning.
    /// </summary>
    public void DisableWarning()
    {
        titleWarning.DisableWarningBox();
        titleEmptyWarning.DisableWarningBox();
        descriptionWarning.DisableWarningBox();
        descriptionEmptyWarning.DisableWarningBox();
        thumbnailWarning.DisableWarningBox();
        thumbnailSizeWarning.DisableWarningBox();
        startDateWarning.DisableWarningBox();
        startTimeWarning.DisableWarningBox();
        maxParticipantWarning.DisableWarningBox();
        minParticipantWarning.DisableWarningBox();
        minOverMaxParticipantWarning.DisableWarningBox();
    }
    /// <summary>
    /// Returns true when valid. All three rules are checked so every failing one shows a warning.
    /// For example, min 5 and max 3 triggers only the min-over-max warning.
    /// </summary>
    public bool MinMaxJoinCheck()
    {
        var result = true;
        var max = int.Parse(txtMax.text);
        var min = int.Parse(txtMin.text);
        if (max > 20)
        {
            result = false;
            maxParticipantWarning.ShowWarningBox();
        }
        if (min < 2)
        {
            result = false;
            minParticipantWarning.ShowWarningBox();
        }
        if (min > max)
        {
            result = false;
            minOverMaxParticipantWarning.ShowWarningBox();
        }
        return result;
    }
    /// <summary>
    /// Limits the title and description to 255 UTF-16 characters each, warning for each one that is
    /// over.
    /// </summary>
    public bool MinMaxTextCheck()
    {
        var result = true;
        if (title.text.Length > 255)
        {
            titleWarning.ShowWarningBox();
            result = false;
        }
        if (description.text.Length > 255)
        {
            descriptionWarning.ShowWarningBox();
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Valid when the start is 0 to 30 whole days ahead (truncated) and at least five minutes away.
    /// Three minutes ahead gives day 0 and fails the minute test. Two minutes in the past also
    /// truncates to day 0 and fails. 31.5 days ahead gives day 31 and shows the date warning.
    /// </summary>
    public bool StartTimeCheck()
    {
        var result = false;
        DateTime gDate = DateTime.Parse(GetStartDate());
        DateTime cDate = DateTime.Now.ToLocalTime();
        var dateLength = gDate.Subtract(cDate);
        int day = (int)dateLength.TotalDays;
        if(day >= 0 && day <= 30)
        {
            if (dateLength.TotalMinutes < 5)
            {
                startTimeWarning.ShowWarningBox();
            }
            result = !(dateLength.TotalMinutes < 5);
        }
        else
        {
            startDateWarning.ShowWarningBox();
        }
        return result;
    }

    /// <summary>
    /// Flags only starts within the same truncated day that are under five minutes away. Starts
    /// further out pass here.
    /// </summary>
    public bool StartTimeMinuteCheck()
    {
        var result = true;
        DateTime gDate = DateTime.Parse(GetStartDate());
        DateTime cDate = DateTime.Now.ToLocalTime();
        var dateLength = gDate.Subtract(cDate);
        if ((int)dateLength.TotalDays == 0)
        {
            if (!(dateLength.TotalMinutes >= 5))
            {
                startTimeWarning.ShowWarningBox();
                result = (dateLength.TotalMinutes >= 5);
                return result;
            }
        }
        return result;
    }

    /// <summary>
    /// The extension test is case-sensitive and anchored to the end of the link. After it passes,
    /// the result depends on the thumbnailImageUrl field, not on the argument.
    /// </summary>
    public bool ThumbnailFormatCheck(string thumbnailLink)
    {
        var matchStr = @"\.png$|\.jpeg$|\.jpg$|\.gif$";
        Debug.Log("checking thumbnail: " + thumbnailLink);

        if (!Regex.IsMatch(thumbnailLink, matchStr))
        {
            Debug.Log("false here");
            thumbnailWarning.ShowWarningBox();
            return false;
        }

        return !string.IsNullOrEmpty(thumbnailImageUrl);
    }
    /// <summary>
    /// Resets only the fields and labels. Dropdown selections, the thumbnail and the rank settings
    /// are left unchanged.
    /// </summary>
    public void CleanField()
    {
        title.text = string.Empty;
        description.text = string.Empty;
        txtMax.text = "2";
        txtMin.text = "2";
        toggleVoiceChat.isOn = false;
    }
}
