/*
 * Wraps Heyzap ad calls in a singleton component that persists across scenes: Awake publishes the
 * instance, Start initialises the SDK and schedules the first fetches, and other scripts call the
 * show methods through Instance. Menu and game-over hooks show interstitials, and rewarded video
 * is fetched and listened to only when enabled.
 */
using System;
using Heyzap;
using UnityEngine;

public class AdsAPI : MonoBehaviour
{
	public static AdsAPI instance;

	public bool showTestMenu;

	public bool rewardedVideoAds;

	public string heyZapID = "YOUR_HEYZAP_PUBLISHER_ID";

	public static AdsAPI Instance
	{
		get
		{
			return AdsAPI.instance;
		}
	}

	private void Awake()
	{
		// The last instance to wake replaces any earlier one; nothing checks for duplicates.
		AdsAPI.instance = this;
		// Keeps the screen awake for the whole session.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	private void Start()
	{
		base.gameObject.name = "AdsManager";
		HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		// Invoke looks methods up by their name string, so renaming these cache methods quietly
		// stops the delayed fetches.
		base.Invoke("HeyZapCacheInterstitial", 3f);
		if (this.rewardedVideoAds)
		{
			base.Invoke("HeyZapCacheIncentivizedVideo", 5f);
			HZIncentivizedAd.SetDisplayListener(this.listener);
		}
	}

	public void HeyZapShowInterstitial()
	{
		HZInterstitialAd.Show();
	}

	public void HeyZapCacheInterstitial()
	{
		HZInterstitialAd.Fetch();
	}

	public void HeyZapShowIncentivizedVideo()
	{
		// When offline, nothing is shown; otherwise a rewarded video appears only if one is
		// already cached.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		if (HZIncentivizedAd.IsAvailable())
		{
			HZIncentivizedAd.Show();
		}
	}

	public void HeyZapCacheIncentivizedVideo()
	{
		HZIncentivizedAd.Fetch();
	}

	public void HeyZapShowBanner()
	{
		HZBannerAd.ShowWithOptions(new HZBannerShowOptions { Position = "bottom" });
	}

	public void HeyZapHideBanner()
	{
		HZBannerAd.Hide();
	}

	private void Update()
	{
	}

	public void MainMenuAD()
	{
		this.HeyZapShowInterstitial();
	}

	public void PauseMenuAD()
	{
		this.HeyZapShowInterstitial();
	}

	private int gameOverNum = 1;

	public void GameOverAD()
	{
		this.gameOverNum--;
		if (this.gameOverNum <= 0)
		{
			this.HeyZapShowInterstitial();
			// Integer Random.Range excludes its maximum, so this always resets to 1; each call
			// then counts 1 down to 0 and shows an interstitial.
			this.gameOverNum = UnityEngine.Random.Range(1, 2);
		}
	}

	private void OnGUI()
	{
		// Debug buttons, redrawn on every GUI pass while enabled in the Inspector.
		if (this.showTestMenu)
		{
			GUI.skin.button.fontSize = 55;
			if (GUI.Button(new Rect(20f, 240f, 400f, 100f), "Show Mediation"))
			{
				HeyzapAds.ShowMediationTestSuite();
			}
			if (GUI.Button(new Rect(20f, 350f, 400f, 100f), "Show Interstitial"))
			{
				HZInterstitialAd.Show();
			}
		}
	}

	private HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
	{
		if (adState.Equals("show"))
		{
		}
		if (adState.Equals("hide"))
		{
		}
		if (adState.Equals("click"))
		{
		}
		if (adState.Equals("failed"))
		{
		}
		if (adState.Equals("available"))
		{
		}
		if (adState.Equals("fetch_failed"))
		{
		}
		if (adState.Equals("incentivized_result_complete"))
		{
		}
		if (adState.Equals("incentivized_result_incomplete"))
		{
		}
	};
}
