/*
 * Runs the menu and in-game UI as a single MonoBehaviour reached through Instance. It shows and
 * hides panels, and stores the sound choice in PlayerPrefs under "SoundOn" as "True" or "False",
 * which Update applies to AudioListener every frame. LoadScene checks connectivity first by
 * reachability and then by a Ping that Update polls. A result within waitingTime loads GamePlay;
 * otherwise the no-connection panel is shown. Win, lose, pause and resume handlers swap panels,
 * switch movement components found by tag and set Time.timeScale. Start expects every panel field
 * to be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuScript : MonoBehaviour 
{
    /// <summary>
    /// When true, a cellular connection would pass the reachability gate in LoadScene and start a
    /// ping; as false, cellular counts as no internet.
    /// </summary>
    private const bool allowCarrierDataNetwork = false;
    private const string pingAddress = "8.8.8.8"; // Google Public DNS server
    /// <summary>
    /// Seconds Update waits for the ping before it declares the connection unavailable.
    /// </summary>
    private const float waitingTime = 2.0f;
    /// <summary>
    /// Set in Awake, so Instance returns the MenuScript that woke most recently.
    /// </summary>
    private static MenuScript instance;
    public bool  isPaused;
    public GameObject gamePlay;
    public GameObject Menu;
    public GameObject QuitDailog;
    public GameObject SoundOnObj;
    public GameObject SoundOffObj;
    public GameObject NoInternetConnection;
    public GameObject singlePlayer;
    public GameObject youWinGame;
    public GameObject youLoseGame;
    public GameObject PauseGame;
    public GameObject Child;
    public GameObject Player;
    /// <summary>
    /// Toggled by Escape only while isInternet is true; while it is set, Update calls ShowQuit
    /// every frame.
    /// </summary>
    bool IsQuit;
    bool IsPLay;
    bool isBackNoCon;
    public bool isSeek;
    /// <summary>
    /// Non-null only from LoadScene starting a check until Update resolves it.
    /// </summary>
    private Ping ping;
    private float pingStartTime;
    /// <summary>
    /// False after InternetIsNotAvailable, which makes the next Escape close the no-connection
    /// panel instead of toggling the quit dialog.
    /// </summary>
    bool isInternet;
    private bool internetPossiblyAvailable;
    /// <summary>
    /// Lets only the first YouWin or YouLose request the game-over ad; only Start sets it back to
    /// true.
    /// </summary>
    public bool adscall;
    public bool gameOver;
   
 
    public static MenuScript Instance
    {
        get
        {
            return instance;
        }
    }
	
	void Awake()
    {
			instance = this;
    }
     
    
    
	void Start()
	{
		adscall = true;
		gameOver = false;
		isInternet = true;
		IsQuit = false;
        IsPLay = true;
        isBackNoCon = false;
        SoundOffObj.SetActive(false);
		SoundOnObj.SetActive(true);
        Menu.SetActive(true);
        QuitDailog.SetActive(false);
		NoInternetConnection.SetActive(false);
        // Any stored value other than "False", including a missing key, is rewritten as "True", so
        // Update always finds one of the two strings.
        if (PlayerPrefs.GetString("SoundOn") == "False")
        {
            PlayerPrefs.SetString("SoundOn", "False");
            PlayerPrefs.Save();
            SoundOffObj.SetActive(true);
            SoundOnObj.SetActive(false);
        }
        else
        {
            PlayerPrefs.SetString("SoundOn", "True");
            PlayerPrefs.Save();
            SoundOffObj.SetActive(false);
            SoundOnObj.SetActive(true);
        }

        Menu.SetActive(true);

    }
    
    // Update is called once per frame
    void Update()
    {
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    if (ping != null)
        {
        // Example: with a ping started at 10.0 s, a pending ping at 11.5 s keeps the check alive,
        // and one still pending at 12.0 s triggers InternetIsNotAvailable; either outcome then
        // clears ping.
        bool stopCheck = true;
        if (ping.isDone)
		{
			InternetAvailable();
		}
		else if (Time.time - pingStartTime < waitingTime)
        {
            // if we have still time then don't stop the connection checking
            stopCheck = false;
        }
        else
        {
            InternetIsNotAvailable();
        }
        if (stopCheck)
            {
                ping = null;
            }
        }
        // Sound is reapplied every frame from PlayerPrefs, so SoundOnClick and SoundOffClick take
        // effect on the next frame without touching audio themselves.
        if (PlayerPrefs.GetString("SoundOn") == "True")
        {
            AudioListener.pause = false;
            AudioListener.volume = 1;
        }
        if (PlayerPrefs.GetString("SoundOn") == "False")
        {
            AudioListener.pause = true;
            AudioListener.volume = 0;
        }

        if (Input.GetKeyDown("escape") && isInternet == true)
        {
            IsQuit = !IsQuit;
        }

		// Escape here closes the no-connection panel and sets isInternet back to true, so the
		// following Escape opens the quit dialog.
		if (Input.GetKeyDown("escape") && isInternet == false)
        {
			BackFromNoConnection();
			isInternet = !isInternet;
        }

        if (IsQuit == true)
        {
            ShowQuit();
        }
        
        // no() runs once, when Escape closes the quit dialog, so a pause or the no-internet panel
        // is left as it is.
        if (IsQuit == false && QuitDailog.activeSelf)
        {
            no();
        }
       
    }
    public void PlayPress()
    {
        print("A im in Play Function");
        IsPLay = true;
    }

    public void Restart()
    {
        // Time.timeScale persists across scene loads, so a scale of 0 left by a pause must be
        // reset here.
        Time.timeScale = 1;
        Application.LoadLevel("MainMenu");
    }

  
    /// <summary>
    /// Only a LAN or WiFi connection passes the first stage; in that case a ping is started, and
    /// Update later resolves it.
    /// </summary>
    public void LoadScene()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                // connection is available and it is over WiFi
                // there is still chance for falsy detection though
                internetPossiblyAvailable = true;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                // cellular data connections are not accepted
                internetPossiblyAvailable = allowCarrierDataNetwork;
                break;
            default:
                // for those reachability details that we is not aware of
                internetPossiblyAvailable = false;
                break;
        }
        if (!internetPossiblyAvailable)
        {
            InternetIsNotAvailable();
            return;
        }
        ping = new Ping(pingAddress);
        pingStartTime = Time.time;
    }
    
	
    
    

    public void Play()
    {
        singlePlayer.SetActive(true);
    }

    public void PlayHide()
    {
		Load();
		Time.timeScale = 1;
      Application.LoadLevel("hide");
     
    }
	
	public void PlaySeek()
	{
		Load();
		Time.timeScale = 1;
		Application.LoadLevel("seek");
	}
    public void BacktoMenu()
    {
		Time.timeScale = 1;
		Load();
		Menu.SetActive(true);
        Application.LoadLevel("MainMenu");
    }


    /// <summary>
    /// Clearing isInternet sends the next Escape to BackFromNoConnection.
    /// </summary>
    private void InternetIsNotAvailable()
    {
        Debug.Log("No Internet :(");
		NoInternetConnection.SetActive(true);
        Menu.SetActive(false);
        isInternet = false;
    }

    private void InternetAvailable()
    {
		
		Load();
		Application.LoadLevel("GamePlay");
        Debug.Log("Internet is available! ;)");
    }
	
	public void ShareFunction()
	{
			SocialNetworks.ShareURL("Pets Hide N Seek - Multiplayer","https://play.google.com/store/apps/details?id=com.example.multiplayer.hide.seek.pets");
	}
	
	public void Moreapps()
	{
		Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID&hl=en");
	} 
	
	/// <summary>
	/// Hides gameplay and both characters and sets gameOver; the ad call is skipped once adscall is
	/// false.
	/// </summary>
	public void YouWin()
	{
		youWinGame.SetActive(true);
		gamePlay.SetActive(false);
		Player.SetActive(false);
        Child.SetActive(false);
		gameOver = true;
		if(adscall == true){
		AdsAPI.Instance.GameOverAD();
		adscall = false;
		}
	}
	
	public void YouLose()
	{
		youLoseGame.SetActive(true);
		gamePlay.SetActive(false);
		Player.SetActive(false);
		Child.SetActive(false);
		gameOver = true;
		if(adscall == true){
		AdsAPI.Instance.GameOverAD();
		adscall = false;
		}
	}
	
	/// <summary>
	/// Invoke looks the method up by name, so the string must stay identical to YouLose; the
	/// 2-second delay runs on scaled time.
	/// </summary>
	public void YouLoseInvoke()
	{
		Invoke("YouLose", 2);
	}
	
	public void YouWinInvoke()
	{
		Invoke("YouWin", 2);
	}
	/// <summary>
	/// Requires objects tagged "SeekPlayer" and "seeked" that carry these components;
	/// FindGameObjectWithTag returns null when no object has the tag.
	/// </summary>
	public void PauseSeek()
	{
	   PauseGame.SetActive(true);
	   Player.SetActive(false);
	   AdsAPI.Instance.PauseMenuAD();
	   GameObject.FindGameObjectWithTag("SeekPlayer").GetComponent<PlayerMove>().enabled = false;
		GameObject.FindGameObjectWithTag("seeked").GetComponent<HiddenChildMovement>().enabled = false;
	   Time.timeScale = 0;
	}
	
	/// <summary>
	/// Reverses PauseSeek step for step, using the same tags.
	/// </summary>
	public void ResumeSeek()
	{
		 Player.SetActive(true);
	   PauseGame.SetActive(false);
	  GameObject.FindGameObjectWithTag("SeekPlayer").GetComponent<PlayerMove>().enabled = true;
	 GameObject.FindGameObjectWithTag("seeked").GetComponent<HiddenChildMovement>().enabled = true;
	    Time.timeScale = 1;
	}
	
	/// <summary>
	/// Uses the "Player1" tag and different component types than PauseSeek, so each mode must call
	/// its own pause and resume.
	/// </summary>
	public void PauseHide()
	{
	PauseGame.SetActive(true);
	GameObject.FindGameObjectWithTag("Player1").GetComponent<PlayerMoveToHide>().enabled = false;
	GameObject.FindGameObjectWithTag("seeked").GetComponent<SeekerChildMovement>().enabled = false;
	   Time.timeScale = 0;
	   AdsAPI.Instance.PauseMenuAD();
	}
	
	
	public void ResumeHide()
	{
		PauseGame.SetActive(false);
	GameObject.FindGameObjectWithTag("Player1").GetComponent<PlayerMoveToHide>().enabled = true;
	GameObject.FindGameObjectWithTag("seeked").GetComponent<SeekerChildMovement>().enabled = true;
	    Time.timeScale = 1;
	}
    
    /// <summary>
    /// Clicking the on icon switches to off; the value is written only when it is currently "True".
    /// </summary>
    public void SoundOnClick()
    {
        SoundOffObj.SetActive(true);
        SoundOnObj.SetActive(false);

        if (PlayerPrefs.GetString("SoundOn") == "True")
        {
            PlayerPrefs.SetString("SoundOn", "False");
            PlayerPrefs.Save();
        }
    }
    public void SoundOffClick()
    {
        SoundOffObj.SetActive(false);
        SoundOnObj.SetActive(true);
        if (PlayerPrefs.GetString("SoundOn") == "False")
        {
            PlayerPrefs.SetString("SoundOn", "True");
            PlayerPrefs.Save();
        }

    }
    public void ShowQuit()
        {
        QuitDailog.SetActive(true);
        Menu.SetActive(false);
        singlePlayer.SetActive(false);
        }

    /// <summary>
    /// Clearing IsQuit stops Update from reopening the dialog on the next frame.
    /// </summary>
    public void no()
    {
        IsQuit = false;
        QuitDailog.SetActive(false);
        Menu.SetActive(true);
		Time.timeScale = 1;
    }

    public void yes()
    {
        Application.Quit();
    }

	
	public void BackFromNoConnection()
	{
		NoInternetConnection.SetActive (false);
		Menu.SetActive (true);
	}
    /// <summary>
    /// Shows the handheld activity indicator with the style set to DontShow before a scene load.
    /// </summary>
    public void Load()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
        Handheld.StartActivityIndicator();
    }
}
