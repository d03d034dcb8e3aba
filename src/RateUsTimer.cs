/*
 * Counts play time across sessions in PlayerPrefs and decides when the rating prompt may appear.
 * The first delay is FirstTimerLength, every later delay is AnoutherTimerLength, and at least 24
 * hours must also pass since the last showing. A persisted block flag stops the prompt for good.
 */
using System;
using System.Globalization;
using UnityEngine;

public class RateUsTimer : MonoBehaviourExt
{
	private const string RateUsTimerNameString = "RateUsTimer";
	private const string RateUsTimerLengthNameString = "RateUsTimerLength";
	private const string RateUsLastShowTimeNameString = "RateUsLastShowTime";
	private const string RateUsBlockNameString = "RateUsBlock";
    
	private static RateUsTimer instance;

	private static float timer = 0f;

	private static DateTime lastShowPopupTime;

	public static float DeleayTime;
	public static float FirstTimerLength;
	/// <summary>
	/// One hour in seconds: 1 * 60 * 60 = 3600.
	/// </summary>
	public static float AnoutherTimerLength = 1 * 60 * 60;

	public static bool BlockPopup { get; private set; }

	public string TimeToMayInvokePopup;
	public string TimeFromLastShowPopup;

	protected void Awake()
	{
		// A duplicate destroys its own object and returns, so only the first instance loads the
		// values and persists across scene loads.
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}

		// Until the first showing stores AnoutherTimerLength, the saved delay falls back to
		// FirstTimerLength.
		DeleayTime = PlayerPrefs.GetFloat(RateUsTimerLengthNameString, FirstTimerLength);

		LoadTimerValue();
		DontDestroyOnLoad(gameObject);

		BlockPopup = PlayerPrefs.GetInt(RateUsBlockNameString, 0) == 1;
	}

	protected void Update()
	{
		// Once blocked, the object deactivates itself and Update stops; the timer still advances
		// on that final frame.
		if(BlockPopup)
		{
			TimeToMayInvokePopup = "Block Rate Us.";
			TimeFromLastShowPopup = string.Empty;
			gameObject.SetActive(false);
		}

		timer += Time.deltaTime;
	}

	protected void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			SaveTimerValue(timer);
		}
	}

	protected void OnApplicationQuit()
	{
		SaveTimerValue(timer);
	}

	protected override void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		base.OnDestroy();
	}

	public static bool TryShowRateUsPopup()
    {
		if(BlockPopup)
		{
			return false;
		}

		// Example: with DeleayTime 3600 and timer 4000, a last showing 30 hours ago shows the
		// prompt and resets the timer to 0, while one 10 hours ago returns false and the timer
		// keeps growing.
		if (timer >= DeleayTime)
        {
			if((DateTime.Now - lastShowPopupTime).TotalHours >= 24)
			{
				DeleayTime = AnoutherTimerLength;

				timer = 0;

				lastShowPopupTime = DateTime.Now;

				PlayerPrefs.SetFloat(RateUsTimerLengthNameString, AnoutherTimerLength);

				PlayerPrefs.SetString(RateUsLastShowTimeNameString, lastShowPopupTime.ToString(CultureInfo.InvariantCulture));

				PlayerPrefs.Save();

				PopupWindowManager.Instance.RateUsPopup.Show(new RateUsPoup.RateUsPoupContext());
				return true;
			}
        }

		return false;
    }

	public static void BlockRateUsPopup()
	{
		PlayerPrefs.SetInt(RateUsBlockNameString, 1);
		PlayerPrefs.Save();

		BlockPopup = true;
	}

	private void LoadTimerValue()
	{
		timer = PlayerPrefs.GetFloat(RateUsTimerNameString, 0);
		// A missing key defaults to one month ago, so the 24-hour rule passes on the first check.
		lastShowPopupTime = DateTime.Parse(PlayerPrefs.GetString(RateUsLastShowTimeNameString, DateTime.Now.AddMonths(-1).ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		// The stored value is reset to 0 after loading; the accumulated time lives in the static
		// field until a pause or quit writes it back.
		SaveTimerValue(0);
	}

	private void SaveTimerValue(float value)
	{
		PlayerPrefs.SetFloat(RateUsTimerNameString, value);
		PlayerPrefs.Save();
	}
}
