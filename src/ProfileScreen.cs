/*
 * Lets the signed-in user edit their nickname, self-introduction, weight, height, gender, birthday
 * and avatar, and shows a QR code of their user ID. Start connects the inputs so that an edit
 * enables the apply button, fills the height and weight dropdowns, and loads stored values from
 * RuntimeData.user.info. OnEnable reloads the birthday and rebuilds the avatar grid. GenAvatarData
 * and OnClickItem decide which avatar is chosen, through avatarFilePath and the preview held by
 * the shared RemoteResourceResolver. Applying either uploads the image and then saves with the
 * returned URL, or calls SaveData directly; on success SaveData refreshes the other screens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UniRx.Async;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;
using Zenject;
using Random = System.Random;
public class ProfileScreen : MonoBehaviour
{
    [SerializeField]
    private InputField Nickname;
    [SerializeField]
    private InputField PR;
    [SerializeField]
    private InputField weightIF;
    [SerializeField]
    public Text day;
    [SerializeField]
    public Text month;
    [SerializeField]
    public Text year;
    [SerializeField]
    private Dropdown height;
    [SerializeField]
    private Text heightTxt;
    [SerializeField]
    private Dropdown weight;
    [SerializeField]
    private Text weightTxt;
    [SerializeField]
    private Dropdown gender;
    [SerializeField]
    private Image AvaIcon;
    [SerializeField]
    private Image PreviewIcon;
    [SerializeField]
    private Button applyChange;
    [SerializeField]
    private Button pickerImage;
    [SerializeField]
    private Button cancelPicker;
    [SerializeField]
    private Button openPicker;
    [SerializeField]
    private GameObject selectAvatarPanel;
    [SerializeField]
    private ImagePicker imgPicker;
    [SerializeField]
    private UIScrollGrid scrollIcon;
    [SerializeField]
    private Button btnBack;

    /// <summary>
    /// Grid cell that is highlighted now; GenAvatarData and OnClickItem unselect it before
    /// replacing it, so only one cell shows as selected.
    /// </summary>
    private UIScrollItem selectedIcon;

    [SerializeField]
    private PlayerInformationController playerDetailScreen;

    [SerializeField]
    private GameObject qrCodePanel;

    [SerializeField]
    private Text txtQrCode;
    [SerializeField]
    private Text txtQrCodePanel;

    [SerializeField]
    private Image imgQRCode;
    [SerializeField]
    private Image imgQRCodePanel;

    private bool monthOpen;
    private bool dayOpen;
    private bool yearOpen;
    /// <summary>
    /// OnDropDownClick sets these to true after snapping an opened dropdown list, and Update then
    /// skips further snapping while they stay true.
    /// </summary>
    private bool HeightOpen;
    private bool WeightOpen;

    /// <summary>
    /// OnClickItem sets this to true, and the upload path sets it back to false; while it is true,
    /// SaveData sends a null icon URL.
    /// </summary>
    private bool pickImageDef;

    /// <summary>
    /// False when the entered birthday is after now; apply refuses to save while it is false.
    /// </summary>
    private bool correctDate;

    /// <summary>
    /// True when the user has no stored iconUrl, so the grid has no own-icon cell and OnClickItem's
    /// indexes shift down by one.
    /// </summary>
    private bool isAvatarDefault;

    private Color32 colorTextCorrect = Color.black;
    private Color32 colorTextWrong = Color.red;
    
    [Inject] private readonly RemoteResourceResolver remoteResourceResolver;

    /// <summary>
    /// Path or URL of the chosen avatar; if it is non-empty at apply time, the image is uploaded
    /// before the profile is saved.
    /// </summary>
    private string avatarFilePath;
    
    private void Start()
    {
        // Back discards an unapplied self-introduction edit by restoring the stored text before
        // closing.
        btnBack.onClick.AddListener(() =>
        {
            CheckPRTextChange(false);
            ScreenManager.Instance.OpenProfileScreen(false);
        });
        openPicker.onClick.AddListener(() =>
        {
            OpenUploadIconScreen(true);
        });
        // Cancel fades the picker panel out and shows the previewed sprite on the main avatar.
        cancelPicker.onClick.AddListener(() => {
            OpenUploadIconScreen(false);
            AvaIcon.sprite = PreviewIcon.sprite;
        });

        // Cleared here so that refressData, called later in Start, fills them from the stored
        // profile.
        month.text = "";
        day.text = "";
        year.text = "";

        weightIF.text = "";


        height.ClearOptions();
        weight.ClearOptions();

        List<string> arrItem = new List<string>();
        arrItem.Add("");

        // Height labels run "120" to "219" and weight labels "20" to "150"; checkDataInDropDown
        // and SaveData parse these texts back to integers.
        height.AddOptions(createItems(120, 219, 1f));
        weight.AddOptions(createItems(20, 150, 1f));

        height.onValueChanged.AddListener((a) =>
        {
            ChangeValue();
            ChangeHeightValue();
        });
        weight.onValueChanged.AddListener((a) =>
        {
            ChangeValue();
            ChangeWeightValue();
        });
        gender.onValueChanged.AddListener((a) =>
        {
            ChangeValue();
        });
        Nickname.onValueChanged.AddListener((a) =>
        {
            ChangeValue();
        });
        PR.onValueChanged.AddListener((a) =>
        {
            ChangeValue();
        });
        // A negative integer typed into weight is cleared by PositiveValidate.
        weightIF.onValueChanged.AddListener((a) =>
        {
            ChangeValue();
            PositiveValidate(weightIF);
        });
        scrollIcon.OnClickOneItem = OnClickItem;
        scrollIcon.OnCreateOneItem = CreateOneItem;


        // Replaces the serialized picker with the ImagePicker on this object and points its logo
        // target at the preview image.
        imgPicker = GetComponent<ImagePicker>();
        imgPicker.imgLogo = PreviewIcon;

        // Both images follow the resolved avatar; a null value is ignored, so the last sprite
        // stays shown.
        remoteResourceResolver.AvatarIconProperty.Subscribe(icon =>
        {
            if (icon != null && AvaIcon != null)
            {
                AvaIcon.sprite = icon;
            }

            if (icon != null && PreviewIcon != null)
            {
                PreviewIcon.sprite = icon;
            }
        });
        GenAvatarData();
        refressData();
        applyChange.onClick.AddListener(() =>
        {
            // Checks run in order: a future birthday first, then a self-introduction over 30
            // characters; each shows a popup and keeps the screen open.
            if (!correctDate)
            {
                UIPopupManager.CreatePopup<UIPopupBase>("将来の日付は設定できません").SetTitle("登録に失敗しました");
            }
            else if (PR.text.Length > 30)
            {
                UIPopupManager.CreatePopup<UIPopupBase>("自己紹介は30桁以内に入力して下さい。")
                    .SetTitle("エラー");
            }
            else
            {
                // Neither branch is awaited, so the screen closes before the request finishes; in
                // the upload branch SaveData runs later with the new URL.
                correctDate = false;
                if (!string.IsNullOrEmpty(avatarFilePath))
                {
                    // Cleared so SaveData keeps the uploaded URL instead of sending null.
                    pickImageDef = false;
                    UploadImageLocalServer();
                    remoteResourceResolver.ApplyPreviewImage();
                }
                else
                {
                    SaveData().Forget();
                    remoteResourceResolver.ApplyPreviewImage();
                }

                // Commits the introduction before closing, so the restore in the back handler,
                // which OnDisable also fires, reads the new text.
                CheckPRTextChange(true);
                ScreenManager.Instance.OpenProfileScreen(false);
            }
        });
        pickerImage.onClick.AddListener(() => {
            // Once the picker returns a path, the preview is loaded and the grid is rebuilt with
            // the picked sprite added last and selected.
            imgPicker.CallImagePicker(false, path =>
            {
                remoteResourceResolver.LoadAvatarPreviewImage(path);
                GenAvatarData(remoteResourceResolver.AvatarPreviewIconProperty.Value);
            });
        });

        // Tapping the small QR image opens the enlarged QR panel.
        imgQRCode.GetComponent<Button>().onClick.AddListener(() =>
        {
            qrCodePanel.SetActive(true);
        });
        LoadQRCode();
    }
    
    /// <summary>
    /// Rebuilds the avatar grid: the user's own icon first if an iconUrl is stored, then one
    /// built-in icon, then the picked sprite if one is given, so 1 to 3 cells. It then selects the
    /// last cell when a sprite was picked, else the first, and runs OnClickItem for it. Example: a
    /// stored iconUrl plus a picked sprite gives index 0 own, 1 built-in and 2 picked, which
    /// matches the non-default branch of OnClickItem.
    /// </summary>
    private void GenAvatarData(Sprite pickupSprite = null)
    {
        var userIconList = AssetModels.Instance.UserIconList;
        var items = new List<ItemDataBase>();
        if (!string.IsNullOrEmpty(RuntimeData.user.info.iconUrl))
        {
            isAvatarDefault = false;
            items.Add(new ItemDataIcon(remoteResourceResolver.AvatarIconProperty.Value));
            avatarFilePath = RuntimeData.user.info.iconUrl;
        }
        else
        {
            isAvatarDefault = true;
        }

        // One built-in icon, as OnClickItem's indexes and GetIcon (always 0) take it.
        items.AddRange(userIconList.Take(1).Select(x => new ItemDataIcon(x)).ToList());
        if (pickupSprite)
        {
            items.Add(new ItemDataIcon(pickupSprite));
        }
        scrollIcon.Initialize(items, 3);
        
        // Unselects the old highlight before pointing selectedIcon at a cell of the new list.
        if (selectedIcon != null)
        {
            selectedIcon.UnSelect();
        }
        if (pickupSprite != null)
        {
            selectedIcon = (UIScrollItem)scrollIcon.ListItems[scrollIcon.ListItems.Count - 1];
            OnClickItem(scrollIcon.ListItems.Count - 1);
        }
        else
        {
            selectedIcon = (UIScrollItem)scrollIcon.ListItems[0];
            OnClickItem(0);
        }
        selectedIcon.Select();
    }

    /// <summary>
    /// Draws the QR code, then shows the ID under both the small image and the panel; the panel
    /// reuses the same sprite.
    /// </summary>
    private void LoadQRCode()
    {
        CreateQRCode();
        txtQrCode.text = "ID : " + RuntimeData.user.info.userId.ToString();
        txtQrCodePanel.text = "ID : " + RuntimeData.user.info.userId.ToString();
        imgQRCodePanel.sprite = imgQRCode.sprite;

    }

    /// <summary>
    /// Encodes "id=" plus the user ID into a 650×650 texture; SetPixels32 needs an array of exactly
    /// width×height colors, which Encode is asked to produce at those same sizes. The zero pivot
    /// anchors the sprite at its bottom-left corner.
    /// </summary>
    private void CreateQRCode()
    {
        Texture2D encoded = new Texture2D(650, 650);
        Color32[] textForEncoding = Encode("id=" + RuntimeData.user.info.userId.ToString(), encoded.width, encoded.height);
        encoded.SetPixels32(textForEncoding);
        encoded.Apply();
        imgQRCode.sprite = Sprite.Create(encoded, new Rect(0, 0, encoded.width, encoded.height), Vector2.zero);
    }

    /// <summary>
    /// Runs a ZXing QR writer sized to width by height and returns its pixel colors.
    /// </summary>
    public Color32[] Encode(string textForEncoding, int width, int height)
    {
        BarcodeWriter writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };
        return writer.Write(textForEncoding);
    }

    /// <summary>
    /// Parses the stored birthday, pads day and month to two digits (5 becomes "05"), and marks the
    /// date valid when it is not after now. With no birthday, all three show "0", which GetBirthDay
    /// and SaveData treat as unset. It then resets the main avatar and rebuilds the grid.
    /// </summary>
    private void OnEnable()
    {
        if (RuntimeData.user.info.birthDay != null)
        {
            DateTime birthday = DateTime.Parse(RuntimeData.user.info.birthDay);
            day.text = (birthday.Day > 9 ? "" : "0") + birthday.Day;
            month.text = (birthday.Month > 9 ? "" : "0") + birthday.Month;
            year.text = (birthday.Year > 9 ? "" : "0") + birthday.Year;
            CheckDate();
            correctDate = birthday <= DateTime.Now;
        }
        else
        {
            day.text = "0";
            month.text = "0";
            year.text = "0";
            correctDate = true;
        }

        AvaIcon.sprite = remoteResourceResolver.AvatarIconProperty.Value;
        GenAvatarData();
        // True while the screen is enabled; OnDisable sets it back to false.
        isShowProfile = true;
    }
    
    public bool isShowProfile = false;
    /// <summary>
    /// Encodes the preview sprite's texture as JPEG, which needs a readable texture, and uploads it
    /// under a file name built from the user ID. On success it caches the current avatar under the
    /// iconUrl read after the await and saves with that URL. On failure nothing is saved.
    /// </summary>
    public async void UploadImageLocalServer()
    {
        var body = remoteResourceResolver.AvatarPreviewIconProperty.Value.texture.EncodeToJPG();
        
        if (await Api.Auth.FacebookUpload(body, $"Test{RuntimeData.user.info.userId}.jpg"))
        {
            Debug.LogError("UploadImageLocalServer iconUrl: " + RuntimeData.user.info.iconUrl);
            DownloadImageManager.Instance.Cache(RuntimeData.user.info.iconUrl,
                remoteResourceResolver.AvatarIconProperty.Value);
            SaveData(RuntimeData.user.info.iconUrl).Forget();
        }
    }
    private void Update()
    {
        // A finished pick from the image picker also enables apply.
        if (imgPicker.choosen)
        {
            applyChange.interactable = true;
        }
        OnDropDownClick(height, HeightOpen, out HeightOpen);
        OnDropDownClick(weight, WeightOpen, out WeightOpen);

        if (!applyChange.interactable)
        {
            return;
        }
        // While apply is enabled, rerunning CheckDate each frame keeps correctDate in step with
        // edits to the date texts.
        CheckDate();
        if (month.text == "0" || day.text == "0" || year.text == "0")
        {
            return;
        }
        // Pads to two digits to fit "MM/dd/yyyy", e.g. "5" becomes "05"; text already above 9 is
        // kept as it is.
        var month_new = int.Parse(month.text) > 9 ? month.text : "0" + month.text;
        var day_new = int.Parse(day.text) > 9 ? day.text : "0" + day.text;
        DateTime.TryParseExact(month_new + "/" + day_new + "/" + year.text, "MM/dd/yyyy",
              CultureInfo.InvariantCulture,
              DateTimeStyles.None,
              out DateTime birth_day);
    }

    /// <summary>
    /// Treats an incomplete date as valid; otherwise it compares with now, so "2099-01-01" makes
    /// correctDate false.
    /// </summary>
    public void CheckDate()
    {
        var birthDay = this.GetBirthDay();
        correctDate = true;
        if (string.IsNullOrEmpty(birthDay))
        {
            return;
        }
        DateTime nowDay = DateTime.Now;
        correctDate = DateTime.Parse(birthDay) <= nowDay;
    }
    /// <summary>
    /// Returns "yyyy-MM-dd" only when all three texts parse to non-zero numbers; "0" or text that
    /// won't parse counts as missing. An impossible combination such as month 13 makes the DateTime
    /// constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public string GetBirthDay()
    {
        int iDay = 0;
        if (day.text != "0")
        {
            int.TryParse(day.text, out iDay);
        }
        int iMonth = 0;
        if (month.text != "0")
        {
            int.TryParse(month.text, out iMonth);
        }
        int iYear = 0;
        if (year.text != "0")
        {
            int.TryParse(year.text, out iYear);
        }

        if (iDay != 0 && iMonth != 0 && iYear != 0)
        {
            return new DateTime(iYear, iMonth, iDay).ToString("yyyy-MM-dd");
        }

        return null;
    }

    /// <summary>
    /// Copies the stored profile into the inputs; when a value differs, setting it fires the change
    /// listeners added in Start, which enable apply.
    /// </summary>
    private void refressData()
    {
        Nickname.text = RuntimeData.user.info.nickname;
        PR.text = RuntimeData.user.info.introduction;
        weightIF.text = RuntimeData.user.info.weight.ToString();
        gender.value = RuntimeData.user.info.gender;

        if (RuntimeData.user.info.birthDay != null)
        {
            DateTime birthday = WorldTimeAPI.Instance.ParseDateTime(RuntimeData.user.info.birthDay);
            day.text = (birthday.Day > 9 ? "" : "0") + birthday.Day;
            month.text = (birthday.Month > 9 ? "" : "0") + birthday.Month;
            year.text = (birthday.Year > 9 ? "" : "0") + birthday.Year;
        }
        else
        {
            day.text = "0";
            month.text = "0";
            year.text = "0";
        }

        // Selects the height option whose label matches the stored height.
        height.value = checkDataInDropDown(height, RuntimeData.user.info.height);
    }
    /// <summary>
    /// Clears the field only when its text parses to a negative integer, e.g. "-5"; text that fails
    /// int parsing, such as "2.5" or "-", yields 0 and is kept.
    /// </summary>
    private void PositiveValidate(InputField field)
    {
        if (string.IsNullOrEmpty(field.text))
        {
            return;
        }

        int.TryParse(field.text, out var result);
        if (result <= -1)
        {
            field.text = string.Empty;
        }
    }
    /// <summary>
    /// Counts the non-empty options before the first one whose number equals the target; height 150
    /// against labels starting at "120" gives 30. With no match it returns the count of non-empty
    /// options, which the Dropdown value setter clamps to the last index.
    /// </summary>
    private int checkDataInDropDown(Dropdown list, int targetValue)
    {
        int pos = 0;
        foreach (var data in list.options)
        {
            if (data.text != "")
            {
                if (targetValue == int.Parse(data.text))
                {
                    break;
                }
                pos++;
            }
        }
        return pos;
    }

    /// <summary>
    /// Treats more than four children as the dropdown's list being open; on the first such frame it
    /// snaps the list to the current value, and the +1 skips the content's first child.
    /// </summary>
    private void OnDropDownClick(Dropdown dropdown, bool isOpen, out bool res)
    {
        if (dropdown.transform.childCount > 4 && isOpen == false)
        {
            res = true;
            var myScrollrect = dropdown.GetComponentInChildren<ScrollRect>();

            SnapToScroll(myScrollrect.content.transform.GetChild(dropdown.value + 1).GetComponent<RectTransform>(), myScrollrect);
        }
        else
        {
            res = isOpen;
        }
    }

    /// <summary>
    /// Sets the content's anchored position to the offset from target to content in the
    /// ScrollRect's local space, which brings the target to the view's origin.
    /// </summary>
    void SnapToScroll(RectTransform target, ScrollRect scroll)
    {
        RectTransform content = scroll.content;
        content.anchoredPosition = (Vector2)scroll.transform.InverseTransformPoint(content.position) - (Vector2)scroll.transform.InverseTransformPoint(target.position);
    }

    /// <summary>
    /// Grid callback for a new cell: shows the cell's ItemDataIcon sprite.
    /// </summary>
    private void CreateOneItem(UIScrollItemBase item)
    {
        ItemDataIcon data = (ItemDataIcon)item.CurrentData;
        UIScrollItem scrollItem = (UIScrollItem)item;
        if (scrollItem)
        {
            scrollItem.SetDataSprite(data.sprite);
        }

        Debug.Log($"Create One Item {item}");
    }

    /// <summary>
    /// Index meaning depends on isAvatarDefault: without an own icon, 0 is built-in and 1 is
    /// picked; with one, 0 is own, 1 is built-in and 2 is picked. Built-in clears avatarFilePath,
    /// so apply saves without uploading and, with pickImageDef true, sends a null URL. Own sets the
    /// stored iconUrl, and picked sets the picker's unsaved path, so both take the upload path.
    /// </summary>
    private void OnClickItem(int index)
    {
        Debug.Log($"OnClick: {index}");
        if (selectedIcon != null)
        {
            selectedIcon.UnSelect();
        }

        selectedIcon = (UIScrollItem)scrollIcon.ListItems[index];
        selectedIcon.Select();
        if (isAvatarDefault)
        {
            switch (index)
            {
                case 0:
                    SetDataSprite(AssetModels.Instance.UserIconList[0]);
                    remoteResourceResolver.LoadAvatarPreviewImage(AssetModels.Instance.UserIconList[0]);
                    avatarFilePath = string.Empty;
                    ChangeValue();
                    break;
                case 1:
                    Debug.Log("Image Url: " + imgPicker.filePathNotSave);
                    remoteResourceResolver.LoadAvatarPreviewImage(imgPicker.filePathNotSave);
                    avatarFilePath = imgPicker.filePathNotSave;
                    ChangeValue();
                    break;
            }
        }
        else
        {
            switch (index)
            {
                case 0:
                    SetDataSprite(remoteResourceResolver.AvatarIconProperty.Value);
                    remoteResourceResolver.LoadAvatarPreviewImage(remoteResourceResolver.AvatarIconProperty.Value);
                    avatarFilePath = RuntimeData.user.info.iconUrl;
                    ChangeValue();
                    break;

                case 1:
                    SetDataSprite(AssetModels.Instance.UserIconList[0]);
                    remoteResourceResolver.LoadAvatarPreviewImage(AssetModels.Instance.UserIconList[0]);
                    avatarFilePath = string.Empty;
                    ChangeValue();
                    break;
                case 2:
                    Debug.Log("Image Url: " + imgPicker.filePathNotSave);

                    remoteResourceResolver.LoadAvatarPreviewImage(imgPicker.filePathNotSave);
                    avatarFilePath = imgPicker.filePathNotSave;

                    ChangeValue();
                    break;
            }
        }
        pickImageDef = true;
    }

    /// <summary>
    /// Changes only the preview image, not the main avatar.
    /// </summary>
    public void SetDataSprite(Sprite sp)
    {
        PreviewIcon.sprite = sp;
        ChangeValue();
    }

    public int GetIcon()
    {
        return 0;
    }

    /// <summary>
    /// Every edit path ends here; nothing in this class turns apply off again, and Update's date
    /// checks run only once it is on.
    /// </summary>
    private void ChangeValue()
    {
        applyChange.interactable = true;
    }

    /// <summary>
    /// False restores the stored introduction into the field; true commits the field's text to the
    /// stored profile.
    /// </summary>
    private void CheckPRTextChange(bool isApply)
    {
        if (!isApply)
        {
            PR.text = RuntimeData.user.info.introduction;
        }
        else
        {
            RuntimeData.user.info.introduction = PR.text;
        }
    }

    private void ChangeHeightValue()
    {
        heightTxt.text = height.captionText.text + "cm";
    }

    private void ChangeWeightValue()
    {
        weightTxt.text = weight.captionText.text + "kg";
    }
    /// <summary>
    /// Builds labels from min to max inclusive; rounding to one decimal trims float drift for
    /// fractional steps. With step 1, 120 to 219 gives 100 labels.
    /// </summary>
    private List<string> createItems(float min, float max, float step)
    {
        List<string> list = new List<string>();
        for (float i = min; i <= max; i += step)
        {
            list.Add(Math.Round(i, 1, MidpointRounding.AwayFromZero).ToString());
        }
        return list;
    }

    /// <summary>
    /// Uses the passed URL, else the stored iconUrl, and forces null when pickImageDef is set.
    /// Birthday is null if any part is "0". Height is parsed from the caption. Weight accepts a
    /// decimal comma, so "62,456" becomes 62.46, and text that won't parse keeps the stored weight.
    /// Gender is 1 only when the caption equals the literal shown, else 0.
    /// </summary>
    public async UniTask SaveData(string url = null)
    {
        var urlI = url ?? RuntimeData.user.info.iconUrl;
        urlI = pickImageDef ? null : urlI;
        var PutRequestData = new PutUserInfoRequest.PutObject
        {
            Nickname = Nickname.text,
            Birthday = month.text == "0" || day.text == "0" || year.text == "0"
                ? null
                : new DateTime(int.Parse(year.text), int.Parse(month.text), int.Parse(day.text)).ToString("yyyy-MM-dd"),
            Height = int.Parse(height.captionText.text),
            Introduction = PR.text,
            Weight = double.TryParse(weightIF.text.Replace(',', '.'), out var parsedWeight)
                ? (float)Math.Round(parsedWeight, 2)
                : RuntimeData.user.info.weight,
            Gender = string.Compare(gender.captionText.text, "男性") == 0 ? 1 : 0,
            NationalityId = 0,
            Title = "a",
            IconId = GetIcon(),
            IconURL = urlI
        };

        // On success it stores prefs and refreshes the shared template and the avatar in the
        // active scene; on failure it only logs, and the form keeps its values.
        if (await Api.User.PutUserInfo(PutRequestData))
        {
            if (string.IsNullOrEmpty(url))
            {
                // The icon index is stored only on a direct save, not after an upload.
                PlayerPrefs.SetInt("ICON_INDEX", PutRequestData.IconId);
            }
            PlayerPrefs.SetString("AvaIconPath", urlI);
            PlayerPrefs.SetString("NICKNAME", PutRequestData.Nickname);

            FindObjectOfType<TemplateScreen>().updateData();

            //-- Update data avatar and nickname in HomeScreen
            if (string.Compare(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "HomeScene") == 0)
            {
                FindObjectOfType<HomeScreen>(true).UpdateAvatarGender();
            }
            //-- Update data avatar and gender in GameScreen
            if (string.Compare(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, "GameScene") == 0)
            {
                FindObjectOfType<GameController>(true).UpdateAvatarGender();

                foreach (var teamPlayer in FindObjectsOfType<BikePlayer>())
                {
                    if (teamPlayer.IsLocal)
                    {
                        teamPlayer.UpdatePlayerGender();
                    }
                }
            }
            playerDetailScreen.SetupData(true, null, 0, 0, 0, null, 0, 0, 0, 0, 0, null, 0);
            // Writes back the rounded weight actually sent.
            weightIF.text = PutRequestData.Weight.ToString();
        }
        else
        {
            Debug.Log("False to save data!");
        }
    }

    /// <summary>
    /// Hides this screen and opens the player-detail screen.
    /// </summary>
    public void OpenPlayerDetail()
    {
        this.gameObject.SetActive(false);
        ScreenManager.Instance.OpenPlayerDetailScreen(true);
    }

    /// <summary>
    /// The fade coroutines run on this object, so they stop if it is deactivated mid-fade.
    /// </summary>
    private void OpenUploadIconScreen(bool active)
    {
        if (active)
        {
            StartCoroutine(FadeController.Instance.ScreenFadeIn(selectAvatarPanel));
        }
        else
        {
            StartCoroutine(FadeController.Instance.ScreenFadeOut(selectAvatarPanel));
        }
    }

    /// <summary>
    /// Resets the preview to the saved avatar, then runs the back handler, which restores an
    /// unapplied introduction and closes the screen; the check skips this when the button is
    /// already destroyed.
    /// </summary>
    private void OnDisable()
    {
        remoteResourceResolver.LoadAvatarPreviewImage(remoteResourceResolver.AvatarIconProperty.Value);
        if (btnBack)
        {
            btnBack.onClick.Invoke();
        }
        isShowProfile = false;
    }
}
