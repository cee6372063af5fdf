/*
 * Runs a two-player hide-and-seek session over Unity's legacy Network and MasterServer APIs, and
 * drives the UI objects that show each phase. At scene start it asks the master server for rooms
 * of its game type. It then joins the room at the static index RoomNumber, or hosts its own room
 * when there is none. Update polls static flags, set by button handlers here and by PlayerScript,
 * to move through the phases: join request, accept or reject, a 30-second hiding countdown, then
 * catch and win or lose. Delayed steps are chained by name through Invoke, so renaming a method
 * breaks its timer.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class NetworkManager : MonoBehaviour
{
    private const string typeName = "MultiPlayerGame";
    private const string gameName = "Hide And Seek Room";
    /// <summary>
    /// Filled from MasterServer.PollHostList, and indexed by RoomNumber to pick the room to join.
    /// </summary>
    private HostData[] hostList;
    public GameObject SimpleGo;
    public GUIStyle Buttons_My;
    public GameObject LocalPlayer;
    public Boolean isStart, gameStart, isJoin, isGo;
    public static Boolean myServerYou;
    public static Boolean isCatch = false, isClue=false;
    public static Boolean isCatchclick = false;
    public Boolean isCreate;
    /// <summary>
    /// Counts down from 10 to 0 in steps COunterDown takes every 3 seconds, so it reaches zero
    /// after 30 seconds.
    /// </summary>
    private int counter = 10;
    public static Boolean runCounter;
    public static Boolean isAccept;
    public static Boolean isReject;
    public static Boolean ControlCheckforString;
    public static Boolean LetsPlay;
    public static Boolean stopCounter;
    public static Boolean joystickopen;
    public static Boolean SeconUser;

    public GameObject Text_CountDown;
    public GameObject TextHideYourSelf;
    public GameObject StartButton;
    public GameObject StartButtonPly2;
    public GameObject HideNowButtons;
    public GameObject JoinRequestButton;
    public GameObject serverResponceInfoButton;
    public GameObject FirstTurn;
    public GameObject ClientNameOnly;
    public GameObject WalkBtn;
    public GameObject RunBtn;
    public GameObject CatchMeButtons;
    public GameObject YouWinDailog;
    public GameObject YouLooseMeButtons;
    public GameObject Player2Go;
    public GameObject WaitStrint;
    public GameObject NoFriend;
    public GameObject CreatingRoom;
    public GameObject JoinClientInfo;
    public GameObject JoinSErverInfo;
    public GameObject SearchingFriend;
    public GameObject FriendSeekingClue;
    public GameObject Seekercamera;
    public GameObject BackGamePlayClien;
    public GameObject GameQuitBtn;
    public GameObject RequestCancelBtn;



    private int oneI, twoI, threeI, goI, serverInitCount,m;
    private Boolean stringloaded;
    string me = "Tess Want to join you";
    string me2 = "Greta Accept your Request";
    public static Boolean Player1pos;
    public static Boolean isback, isQuitGame, Player1Quit;
    public static Boolean round2;
    public static Boolean switchByServer;
    public static Boolean isOtherServerRequest;
    /// <summary>
    /// Set when a connect attempt starts and cleared by OnConnectedToServer. If it is still set
    /// when OnTimeOutFunction runs, the attempt counts as failed.
    /// </summary>
    Boolean IsConnectedTimeOut;
    /// <summary>
    /// Static, so it keeps its value across scene reloads. It grows by one after each timed-out
    /// join or each SendRequestOtherUser, and only PlayAgainBtn sets it back to 0.
    /// </summary>
    static int RoomNumber;
    private Boolean ishayzapp;


    /// <summary>
    /// Static flags keep their values across Application.LoadLevel, so every reload of this scene
    /// resets them here before a new room search begins.
    /// </summary>
    void Start()
    {
        IsConnectedTimeOut = false;
        isOtherServerRequest = false;
        LetsPlay = false;
        isStart = false;
        isCreate = false;
        gameStart = false;
        isJoin = false;
        isAccept = false;
        isReject = false;
        ControlCheckforString=false;
        isGo = false;
        isClue = false;
        isCatch = false;
        isCatchclick = false;
        myServerYou = false;
        Player1pos = false;
        stopCounter = false;
        stringloaded = false;
        SeconUser = false;
        isback = false;
        isQuitGame = false;
        Player1Quit = false;
        serverInitCount = m = 0;
        CatchMeButtons.SetActive(false);
        runCounter=false;
        round2 = false;
        StartButtonPly2.SetActive(false);
        StartButton.SetActive(false);
        Text_CountDown.SetActive(false);
        TextHideYourSelf.SetActive(false);
        HideNowButtons.SetActive(false);
        JoinRequestButton.SetActive(false);
        serverResponceInfoButton.SetActive(false);
        Player2Go.SetActive(false);
        GameQuitBtn.SetActive(false);
        YouLooseMeButtons.SetActive(false);
        YouWinDailog.SetActive(false);
        WaitStrint.SetActive(false);
        ishayzapp = false;
        RunBtn.SetActive(true);
        WalkBtn.SetActive(false);
        NoFriend.SetActive(false);
        CreatingRoom.SetActive(false);
        JoinSErverInfo.SetActive(false);
        JoinClientInfo.SetActive(false);
        SearchingFriend.SetActive(false);
        FirstTurn.SetActive(false);
        FriendSeekingClue.SetActive(false);
        Seekercamera.SetActive(false);
        BackGamePlayClien.SetActive(false);
        RequestCancelBtn.SetActive(false);
        // Starts the room search; the rest of the flow continues in OnMasterServerEvent.
        RefreshHostList();
        Debug.LogError("Scene Loaded");
        // Keeps the device screen from dimming during a match.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

    }
    void Update()
    {
        // Escape toggles the back state, so a second press closes the back dialog again.
        if (Input.GetKeyDown(KeyCode.Escape))
            isback = !isback;
            
        if (isback)
        {
            // With a connected partner the back dialog only opens. With no partner, leaving goes
            // straight to the main menu.
            if (PlayerScript.isClientThere && (Network.isServer || Network.isClient))
            {
                BackGamePlayClien.SetActive(true);
            }
            else
            {

                PlayAgainBtn();
            
            }
        }
        else
            BackGamePlayClien.SetActive(false);

        if(Network.isClient && PlayerScript.quitGame && PlayerScript.player1Quittt){
                  
                print("cleint Game shold also sy");
                GameQuitBtn.SetActive(true);
                Movments.activeJoyStick = false;
        
        }
        if ( Network.isServer && PlayerScript.quitGame && !PlayerScript.player1Quittt)
        {
                
                print("server Game shold also sy");
                GameQuitBtn.SetActive(true);
                Movments.activeJoyStick = false;
                
        }
        // isStart is cleared in the same frame, so the two timers start only once. COunterDown
        // reschedules itself every 3 seconds, and CountDown hides the counter when the 30 seconds
        // are up.
        if (isStart)
        {
            
            Text_CountDown.SetActive(true);
            Text_CountDown.GetComponent<Text>().text = counter + "";
            Invoke("COunterDown", 3);
            isStart = false;
            Invoke("CountDown", 30);
        }
        
       



        // Blinks these labels: the remainder of fixedTime over 0.5 hides them for 0.2 s and shows
        // them for 0.3 s. For example, at 1.1 s the remainder is 0.1 and the text is hidden; at
        // 1.35 s it is 0.35 and the text shows.
        if ((Time.fixedTime % .5) < .2)
            Player2Go.GetComponent<Text>().enabled = false;
        else
            Player2Go.GetComponent<Text>().enabled = true;

        if ((Time.fixedTime % .5) < .2)
            CreatingRoom.GetComponent<Text>().enabled = false;
        else
            CreatingRoom.GetComponent<Text>().enabled = true;

        if ((Time.fixedTime % .5) < .2)
            SearchingFriend.GetComponent<Text>().enabled = false;
        else
            SearchingFriend.GetComponent<Text>().enabled = true;

        if ((Time.fixedTime % .5) < .2)
            FriendSeekingClue.GetComponent<Text>().enabled = false;
        else
            FriendSeekingClue.GetComponent<Text>().enabled = true;
   
        // These request-phase checks all test !stopCounter, so they stop changing the UI once the
        // countdown has reached zero.
        if (PlayerScript.isClientThere && Network.isServer && !stopCounter)
        {
             Seekercamera.SetActive(true);
             // Looks the object up by name every frame while this condition holds, and attaches
             // the seeker camera to it.
             Seekercamera.transform.parent = GameObject.Find("Cartoon Boy_styles_1(Clone)").transform;
            JoinRequestButton.SetActive(true);
            StartButton.SetActive(false);
        }
        if (isAccept && Network.isServer && !stopCounter)
        {
            JoinRequestButton.SetActive(false);
            FirstTurn.SetActive(true);
        }

        // Runs every frame while the reject flag holds. Each run schedules dumySetRejectAgain,
        // which leads on to SetRejectAgain about 6 seconds later.
        if (isReject && Network.isServer && !stopCounter)
        {
            JoinRequestButton.SetActive(false);
            Invoke("dumySetRejectAgain", 3);
            
        }
        if (isReject && Network.isClient && !stopCounter)
        {
            StartButtonPly2.SetActive(false);
            RequestCancelBtn.SetActive(true);
        }

        if (LetsPlay && Network.isServer && !stopCounter)
        {
            TextHideYourSelf.SetActive(true);
            FirstTurn.SetActive(false);

        }
        if (PlayerScript.isaproved && Network.isServer && !PlayerScript.isLoose)
        {
            Movments.activeJoyStick = true;
            StartButton.SetActive(false);
        }


        if (Network.isClient && PlayerScript.isaproved && !stopCounter)
        {
            WaitStrint.SetActive(true);
            serverResponceInfoButton.SetActive(false);
            StartButtonPly2.SetActive(false);
        }
        else
            if (Network.isClient && !PlayerScript.isaproved)
            {
                serverResponceInfoButton.SetActive(false);
            }

        // ControlCheckforString is set inside the block, so the client's start-of-play step runs
        // once per scene load. The scene's Start clears it again.
        if (Network.isClient && stopCounter && !ControlCheckforString && !isCatchclick)
        {
            print("Active Cleint Buttons now");

            StartButtonPly2.SetActive(false);
            Movments.activeJoyStick = true;
            Player2Go.SetActive(true);
            // Player2Go is hidden about 7 seconds later: 2 seconds to HideInfoDumy, then 5 more to
            // HideInfoNow.
            Invoke("HideInfoDumy", 2);
            ControlCheckforString = true;
            print("Contol =" + ControlCheckforString);


        }

        // These two checks together keep the clue label in step with isClue on every frame.
        if (Network.isClient && isClue)
        {
            FriendSeekingClue.SetActive(true);
        }

        if (Network.isClient && !isClue)
        {
            FriendSeekingClue.SetActive(false);
        }
        if (Network.isClient && isCatch)
        {
            CatchMeButtons.SetActive(true);
        }

        if (Network.isClient && isCatchclick)
        {
            Movments.activeJoyStick = false;
            CatchMeButtons.SetActive(false);
            YouWinDailog.SetActive(true);
            if (!ishayzapp)
                ishayzapp = true;
            
        }
        if (Network.isServer && PlayerScript.isLoose)
        {
            Movments.activeJoyStick = false;
            YouLooseMeButtons.SetActive(true);
            if (!ishayzapp)
                ishayzapp = true;
        }
    }

    /// <summary>
    /// Only adds a second 3-second delay before SetRejectAgain.
    /// </summary>
    private void dumySetRejectAgain()
    {
        
        Invoke("SetRejectAgain", 3);
        
    
    }
    /// <summary>
    /// After a rejection the host reloads the gameplay scene. That runs Start again, which clears
    /// the flags and starts a fresh room search.
    /// </summary>
    private void SetRejectAgain()
    {
        if (Network.isServer)
        {
            PlayerScript.isClientThere = false;
            SeconUser = false;
            isJoin = false;
            Application.LoadLevel("GamePlay");
            Debug.LogError("Remove First server RPC");
        }
    
    
    
    }
    /// <summary>
    /// Decrements, shows the new value, and reschedules itself until zero. From 10 that is ten
    /// calls, 3 seconds apart.
    /// </summary>
    void COunterDown()
    {
        counter--;
        Text_CountDown.GetComponent<Text>().text = counter + "";
        // Reaching zero sets stopCounter, which ends the request-phase UI checks in Update and
        // OnGUI.
        if (counter == 0)
        {
            stopCounter = true;
            if (Network.isServer && stopCounter)
            {
                print("Good");
                TextHideYourSelf.SetActive(false);
            }
            if (Network.isClient && stopCounter)
            {
                print("Good2");
                WaitStrint.SetActive(false);
            }

        }
        else
            Invoke("COunterDown", 3);
    }

    void CountDown()
    {
        Text_CountDown.SetActive(false);
        // Setting serverInitCount to 1 still leaves OnServerInitialized free to spawn once more,
        // because it spawns while serverInitCount <= 1 and then increments it.
        serverInitCount = 1;
       
    }

    //Create server
    void StartServer()
    {
        // Allows one incoming connection on port 25000, and uses NAT punch-through when the
        // machine has no public address. The host is then registered under the shared type name so
        // other devices can find it.
        NetworkConnectionError error = Network.InitializeServer(1, 25000, !Network.HavePublicAddress());
        Debug.LogError("start server " + error);
        MasterServer.RegisterHost(typeName, gameName);
    }
    void OnServerInitialized()
    {
        Debug.Log("Server Initializied");
        myServerYou = true;
        // serverInitCount stops a second server initialisation from spawning a second host player.
        if (serverInitCount <= 1)
        {
            SpawnPlayer();
        }
        serverInitCount++;
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (Network.isServer)
        {
            Debug.LogError("Local server connection disconnected");
        }
        else
            if (info == NetworkDisconnection.LostConnection)
                Debug.LogError("Lost connection to the server");
            else
                Debug.LogError("Successfully diconnected from the server");

        GameObject.Find("I am client").GetComponent<PlayerScript>().RemoveBufferedInstantiate1();
    }


    void OnFailedToConnect(NetworkConnectionError error)
    {
        Debug.LogError("Could not connect to server: " + error);
    }



    //Connect to server
    private void RefreshHostList()
    {
        MasterServer.RequestHostList(typeName);
    }

    /// <summary>
    /// Acts only on HostListReceived. Index RoomNumber decides the role. For example, with two
    /// rooms listed, RoomNumber 0 joins room 0. A timeout moves on to room 1. A second timeout
    /// makes RoomNumber 2, and since Length 2 &lt;= 2 this device starts its own server.
    /// </summary>
    void OnMasterServerEvent(MasterServerEvent msEvent)
    {
       hostList = MasterServer.PollHostList();
        if (msEvent == MasterServerEvent.HostListReceived)
        {
            hostList = MasterServer.PollHostList();

            // No room at this index: host instead. First shows "creating room" after 2 seconds,
            // and StartHere sets stringloaded 3 seconds later.
            if (hostList.Length <= RoomNumber || hostList == null)
            {
                NoFriend.SetActive(true);
                SearchingFriend.SetActive(false);
                Invoke("First",2);
                StartServer();
                
            }
            else
            {
                if (hostList != null && hostList.Length > RoomNumber)
                {
                    Debug.LogError("hostlists " + hostList.Length);
                    SearchingFriend.SetActive(true);
                    Debug.LogError("Befor Invoke");
                    Invoke("Cleint1", 2);
                    // The 3-second timer gives up on this room unless OnConnectedToServer clears
                    // the flag first.
                    JoinServer(hostList[RoomNumber]);
                    IsConnectedTimeOut = true;
                    Invoke("OnTimeOutFunction",3);

                }
                print("There is user");
            }
        }

    
    }


    private void OnTimeOutFunction()
    {
        if (IsConnectedTimeOut)
        {
            IsConnectedTimeOut = false;
            // Moves to the next listed room and asks for a fresh host list, which returns through
            // OnMasterServerEvent.
            RoomNumber++;
            RefreshHostList();
        }
    }

    void JoinServer(HostData hostData)
    {
        Debug.LogError("Inside Join Server");
        NetworkConnectionError error = Network.Connect(hostData);
        Debug.LogError("Join Server " + error);
    }

    void OnConnectedToServer()
    {
        IsConnectedTimeOut = false;
        Debug.Log("Server Joined");
        SpawnPlayer();
    }

    /// <summary>
    /// Each side network-instantiates its own player, so both peers see it. The host spawns 14
    /// units further along x than the client and turns 93 degrees about y. The main camera follows
    /// the child "Cube 2" in both cases.
    /// </summary>
    private void SpawnPlayer()
    {
        if (Network.isServer)
        {
            LocalPlayer = (GameObject)Network.Instantiate(SimpleGo, new Vector3(109.546f, 0.3f, 182.55f), Quaternion.identity, 0);
            LocalPlayer.transform.FindChild("Cube 2").Rotate(0,0,0);
            GameObject.Find("Main Camera").GetComponent<ArielViewCam>().target = LocalPlayer.transform.FindChild("Cube 2");
            LocalPlayer.transform.Rotate(0, 93, 0);
            print("MySpawn");
        }
        else
        {
            LocalPlayer = (GameObject)Network.Instantiate(SimpleGo, new Vector3(95.546f, 0.3f, 182.55f), Quaternion.identity, 0);
            
            GameObject.Find("Main Camera").GetComponent<ArielViewCam>().target = LocalPlayer.transform.FindChild( "Cube 2");

            print("MySpawn client");
            // Marks this device as the joining, second player.
            SeconUser = true;
        }
        
    }
    /// <summary>
    /// Drops the leaving player's buffered RPCs and networked objects, so they are not replayed or
    /// left in the scene.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Debug.Log("Clean up after player " + player);
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }
    //Button CLICK Event



    public void OnCreateServerButtonClick()
    {
        StartServer();
    }

    public void OnRefreshHostButtonClick()
    {
        isJoin = true;
        RefreshHostList();
    }

    public void AcceptedRequest()
    {
        
        isAccept = true;
    }

    public void LetsPlayClick()
    {

        LetsPlay = true;

    }

    public void RejectedRequest()
    {
        isReject = true;
    }

    public void GoClick()
    {
        isGo = true;
    }
    public void catchClick()
    {
        isCatchclick = true;
    }


    /// <summary>
    /// Closes the back dialog. The host's start button comes back only while no client has joined.
    /// </summary>
    public void Cancel()
    {
        isback = false;
        BackGamePlayClien.SetActive(false);
        if (!PlayerScript.isClientThere)
        {
            StartButton.SetActive(true);
        }
    }
    
    /// <summary>
    /// Player1Quit records which side pressed OK: true on the server, false on the client. The
    /// scene still leaves for the main menu after 5 seconds.
    /// </summary>
    public void OKpRESS()
    {
        
        isQuitGame = true;
        if (Network.isServer)
        {
            Player1Quit = true;
        }
        else
            if (Network.isClient)
            {
                Player1Quit = false;
            }

        Invoke("PlayAgainBtn", 5);
        print("press Ok");

    }

    /// <summary>
    /// Leaves the session fully. It clears the cached list, disconnects, unregisters any hosted
    /// room, and resets RoomNumber so the next search begins at the first room.
    /// </summary>
    public void PlayAgainBtn()
    {
        MasterServer.ClearHostList();
        Network.Disconnect();
        MasterServer.UnregisterHost();
        RoomNumber = 0;
        Application.LoadLevel("MainMenu");
    
    }

    /// <summary>
    /// Like PlayAgainBtn, but it reloads gameplay and keeps RoomNumber, so the search resumes at
    /// the current index.
    /// </summary>
    public void FindOtherUser()
    {
        MasterServer.ClearHostList();
        Network.Disconnect();
        MasterServer.UnregisterHost();
        Application.LoadLevel("GamePlay");
    
    
    }
    /// <summary>
    /// Can run more than once per frame. stringloaded holds the host's start button back until
    /// CreatingRoom has shown for 3 seconds.
    /// </summary>
    void OnGUI()
    {
            if (Network.isServer && stringloaded && !stopCounter && m==0)
            {
                StartButton.SetActive(true);
                NoFriend.SetActive(false);
                CreatingRoom.SetActive(false);
            }
           if(Network.isClient && !stopCounter)
            {
                StartButtonPly2.SetActive(true);
                SearchingFriend.SetActive(false);
            }
        
    }

    /// <summary>
    /// Runs 2 seconds after this device chose to host. It switches the label from "no friend" to
    /// "creating room".
    /// </summary>
    public void First()
    {
        CreatingRoom.SetActive(true);
        Invoke("StartHere", 3);
        print("Total Number of player" + hostList.Length);
    
    }

    public void StartHere()
    {
        stringloaded = true;
    }


    public void Cleint1()
    {
        JoinClientInfo.SetActive(true);
        Debug.LogError("Inside Client Invoke");
    }
    public void HideInfoDumy()
    {
        Invoke("HideInfoNow", 5);
    
    }
    public void HideInfoNow()
    {
        Player2Go.SetActive(false);
    
    }

    /// <summary>
    /// Only acts while a connection exists. It closes it, notifying the server, then skips to the
    /// next room index and reloads this scene. The host-list reply triggered here may arrive after
    /// the reload, whose Start sends its own request.
    /// </summary>
    public void SendRequestOtherUser()
    {
        isOtherServerRequest = true;
        RequestCancelBtn.SetActive(false);
        StartButtonPly2.SetActive(false);
        if (Network.connections.Length > 0)
        {
            Debug.LogError("Disconnecting: " + Network.connections[0].ipAddress + ":" + Network.connections[0].port);
            Network.CloseConnection(Network.connections[0], true);

            RoomNumber++;
            RefreshHostList();
            Application.LoadLevel(Application.loadedLevel);
        }
    }
}
