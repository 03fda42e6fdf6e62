/*
 * Drives the riding HUD from GameController.playerStats. Speed, cadence and calorie events are
 * subscribed in OnEnable and removed in OnDisable, while Start pushes the current values once.
 * After the local biker finishes, speed and cadence show zero. Speed changes also start and stop
 * the riding loop by comparing against the last speed kept in preSpeed. Other public methods let
 * callers push slope, road lengths, time to finish and power, and toggle street view and the two
 * meters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;

public class NewStatsComponent : MonoBehaviour
{
	[SerializeField]
	private GameObject Meter1;

	[SerializeField]
	private GameObject Meter2;

	[SerializeField]
	private GameObject ARCamera;

	[SerializeField]
	private GameObject Potision;

	[SerializeField]
	private Image CaloMeter;

	[SerializeField]
	private Image SpeedMeter;

	[SerializeField]
	private Text CaloText;

	[SerializeField]
	private Text SpeedText;

	[SerializeField]
	private Text rpmText;

	[SerializeField]
	private GameObject KcalImage;

	[SerializeField]
	private GameObject AngleImage;

	[SerializeField]
	private GameObject BGImage;

	[SerializeField]
	private GameObject Switch;

	[SerializeField]
	private Sprite goUp;

	[SerializeField]
	private Sprite goDown;

	[SerializeField]
	private Sprite goStraight;

	[SerializeField]
	private Image angleIcon;

	[SerializeField]
	private Text Degree;

	[SerializeField]
	private Button btnSwitch1;

	[SerializeField]
	private Button btnSwitch2;

	[SerializeField]
	private Image PWProgression;

	[SerializeField]
	private Text PWValue;

	[SerializeField]
	private Text SlopePercent;

	[SerializeField]
	private Text PowerValue;

	[SerializeField]
	private Text SpeedValue;

	private ListPlayerPanel listPlayer;

	private float rKCal;

	private float preSpeed;

	[Header("New UI")]
	[SerializeField] private Text textRoadLength;
	[SerializeField] private Text textRoadLengthToFinish;
	[SerializeField] private Text textPointToFinish;

	private bool IsFinish
	{
		get
		{
			// Each link is checked, so a missing PlayerManager or local biker counts as not
			// finished.
			return SingletonMonoBehaviour<PlayerManager>.Instance
				&& SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker
				&& SingletonMonoBehaviour<PlayerManager>.Instance.LocalBiker.isFinish;
		}
	}

	private void Start()
	{
        listPlayer = FindObjectOfType<ListPlayerPanel>();

        OnCadenceChange(GameController.playerStats.Cadence);
		OnSpeedChange(GameController.playerStats.Speed);
		// Watt is scaled by 0.8598452 and truncated to an int, e.g. 100 becomes 85.
		OnCaloChange((int)(GameController.playerStats.Watt * 0.8598452f));
		OnPowerChange(GameController.playerStats.power);

		btnSwitch1.onClick.AddListener(() => OnBtnSwitchClicked(true));
		btnSwitch2.onClick.AddListener(() => OnBtnSwitchClicked(false));

		AngleImage.SetActive(false);
		BGImage.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 388);
		BGImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -194.5f);
	}

	private void OnEnable()
	{
		GameController.playerStats.OnSpeedChange += OnSpeedChange;

		GameController.playerStats.OnCadenceChange += OnCadenceChange;

		GameController.playerStats.OnCaloChange += OnCaloChange;

        // In mode 5, the calorie panel and meter switch are hidden and the background is shrunk to
        // fit. Other modes restore the full layout.
        if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == 5)
        {
            KcalImage.SetActive(false);
            BGImage.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 295);
            BGImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -148);
            AngleImage.SetActive(false);
            Switch.SetActive(false);
        }
        else
        {
            KcalImage.SetActive(true);
            AngleImage.SetActive(false);
            BGImage.GetComponent<RectTransform>().sizeDelta = new Vector2(380, 388);
            BGImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -194.5f);
        }
    }

	void OnDisable()
	{
		GameController.playerStats.OnSpeedChange -= OnSpeedChange;

		GameController.playerStats.OnCadenceChange -= OnCadenceChange;

		GameController.playerStats.OnCaloChange -= OnCaloChange;
	}

	private void OnBtnSwitchClicked(bool ChangeToMeter1)
	{
		// Exactly one meter shows: true shows Meter2 and hides Meter1. The same flag is passed to
		// listPlayer.OnOffPWR.
		Meter1.SetActive(!ChangeToMeter1);
		Meter2.SetActive(ChangeToMeter1);
		listPlayer.OnOffPWR(ChangeToMeter1);
	}

	public void OnStreetView()
	{
		Meter1.SetActive(false);
		ARCamera.SetActive(false);
		Potision.SetActive(false);
	}

	public void ExitStreetView()
	{
		Meter1.SetActive(true);
		ARCamera.SetActive(true);
		Potision.SetActive(true);
	}

	public void UpdateAngle(float angle)
	{
		if (angle == 0f)
		{
			angleIcon.sprite = goStraight;
		}
		else if (angle > 0f)
		{
			angleIcon.sprite = goUp;
		}
		else if (angle < 0f)
		{
			angleIcon.sprite = goDown;
		}
		// Both texts get the same two-decimal value, e.g. 3.456 shows "3.46 °".
		SlopePercent.text = Degree.text = angle.ToString("F2") + " °";
	}

	private void OnSpeedChange(float s)
	{
		if(IsFinish)
		{
			// preSpeed keeps its last value here, so after finishing, each call repeats the stop
			// request to the sound.
			SpeedText.text = "0";
			SpeedMeter.fillAmount = 0;
			PlayBicycleRunSound(0);
			return;
		} 
		SpeedValue.text = s.ToString();
		// The meter is full at 80, e.g. 40 gives 0.5. Image.fillAmount clamps higher speeds to
		// full.
		SpeedMeter.fillAmount = s / 80f;
		// Speeds between 0 and 1 show one decimal with a forced dot, e.g. 0.46 shows "0.5". Other
		// speeds are truncated, e.g. 12.9 shows "12".
		SpeedText.text = ((s < 1f && s > 0f) ? s.ToString("N1").Replace(',', '.') : ((int)s).ToString());
		PlayBicycleRunSound(s);
		// Updated after the sound call, so PlayBicycleRunSound compares the new speed against the
		// previous one.
		preSpeed = s;
	}

	private void OnCadenceChange(float cadence)
	{
		if(IsFinish)
		{
			this.rpmText.text = $"0rpm";
			return;
		} 
		
		// Cadence is rounded up, e.g. 59.1 shows "60rpm".
		this.rpmText.text = $"{Mathf.CeilToInt(cadence)}rpm";
	}

	public float GetSpeed()
	{
		return preSpeed;
	}

	private void OnCaloChange(int c)
	{
		rKCal = c;
		// The calorie meter is full at 100.
		CaloMeter.fillAmount = (float)c / 100f;
		CaloText.text = $"{c}";
	}

	public float GetKcal()
	{
		return (rKCal);
	}

    private void OnPowerChange(float p)
	{
		PowerValue.text = p.ToString("F0");

		float num = GameController.playerStats.GetPWR(RuntimeData.user.info.weight);
		PWValue.text = num.ToString("F1");
		if (p == 0.0)
		{
			PWProgression.fillAmount = 0f;
			return;
		}
		// The bar is (PWR / 50) * 0.0075, e.g. a PWR of 4 gives 0.0006.
		float num2 = num / 50f;
		PWProgression.fillAmount = num2 * 0.0075f;
	}

	private void PlayBicycleRunSound(float value)
	{
		// Music starts only on the change from stopped to moving and stops only on the reverse, so
		// a steady speed does not restart it.
		if (value > 0 && preSpeed <= 0)
		{
			SoundManager.Instance.PlayBicycleRunMusic(BGM.BICYCLE_RUN);
			return;
		}
		if (value <= 0 && preSpeed > 0)
		{
			SoundManager.Instance.StopBicycleRunMusic();
		}

	}

	public void UpdateRoadLength(float length)
	{
		if (length <= 0)
		{
			textRoadLength.text = "0.00m";
			return;
		}

		// Below 1000 the length shows in metres, e.g. 850 gives "850.00m". From 1000 up it shows
		// in km, e.g. 2500 gives "2.50km".
		var _km = length / 1000;

		textRoadLength.text = _km >= 1
			? _km.ToString("0.00") + "km"
			: length.ToString("0.00") + "m";
	}

	public void UpdateRoadNeedToFinish(float length)
	{
		if (length <= 0)
		{
			textRoadLengthToFinish.text = "0.00m";
			return;
		}

		// Same metre and km split as UpdateRoadLength.
		var _km = length / 1000;
		textRoadLengthToFinish.text = _km >= 1
			? _km.ToString("0.00") + "km"
			: length.ToString("0.00") + "m";
	}

	public void UpdateTimeToFinish(float length, float speed)
	{
		length = length / 1000; //Convert to km
		var _timeToFinish = "N/A";
		if (speed <= 0)
		{
			speed = 1;
		}
		// A non-positive speed is treated as 1. For example, 3000 at speed 20 gives 3 / 20 * 60 =
		// 9, and at speed 0 gives 180.
		var _pace = (length / speed) * 60;

		_timeToFinish = string.Format("{0}分", Mathf.RoundToInt(_pace));
		textPointToFinish.text = _timeToFinish;
	}

	public void UpdatePower(float v)
	{
		// Truncates the value, whereas OnPowerChange rounds with "F0".
		int _power = (int)v;
		PowerValue.text = _power.ToString();
	}
}
