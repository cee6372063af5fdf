using UnityEngine;

/// <summary>
/// On the player prefab beside NetworkView and Movments. The local player hands, through RPCs and
/// once each, what its side sets to the other side, where NetworkManager reads it.
/// </summary>
public class PlayerScript : MonoBehaviour
{
	public static bool isClientThere, isaproved, isLoose, quitGame, player1Quittt;

	NetworkView view;
	bool sentAccept, sentReject, sentPlay, sentGo, sentCatch, sentQuit;

	void Start()
	{
		view = GetComponent<NetworkView>();
		if (view.isMine)
		{
			// NetworkManager.Start does not clear these statics, so a new match starts clean here.
			isClientThere = isaproved = isLoose = quitGame = player1Quittt = false;
			gameObject.name = Network.isServer ? "I am server" : "I am client";
		}
		else if (Network.isServer)
		{
			isClientThere = true;
		}
	}

	void Update()
	{
		if (!view.isMine)
			return;
		if (Network.isServer)
		{
			if (NetworkManager.isAccept && !sentAccept)
			{
				sentAccept = true;
				view.RPC("Approved", RPCMode.All);
			}
			if (NetworkManager.isReject && !sentReject)
			{
				sentReject = true;
				view.RPC("Rejected", RPCMode.Others);
			}
			if (NetworkManager.LetsPlay && !sentPlay)
			{
				sentPlay = true;
				view.RPC("Play", RPCMode.All);
			}
			if (Manager().isGo && !sentGo)
			{
				sentGo = true;
				view.RPC("Go", RPCMode.Others);
			}
		}
		if (Network.isClient && NetworkManager.isCatchclick && !sentCatch)
		{
			sentCatch = true;
			view.RPC("Caught", RPCMode.Others);
		}
		if (NetworkManager.isQuitGame && !sentQuit)
		{
			sentQuit = true;
			view.RPC("Quit", RPCMode.Others, NetworkManager.Player1Quit);
		}
	}

	static NetworkManager Manager()
	{
		return GameObject.Find("NetworkManager").GetComponent<NetworkManager>();
	}

	[RPC]
	void Approved()
	{
		isaproved = true;
	}

	[RPC]
	void Rejected()
	{
		NetworkManager.isReject = true;
	}

	[RPC]
	void Play()
	{
		Manager().isStart = true;
	}

	[RPC]
	void Go()
	{
		NetworkManager.isClue = true;
		NetworkManager.isCatch = true;
	}

	[RPC]
	void Caught()
	{
		isLoose = true;
	}

	[RPC]
	void Quit(bool otherIsServer)
	{
		quitGame = true;
		player1Quittt = otherIsServer;
	}

	/// <summary>Removes this player's buffered instantiate and destroys its object.</summary>
	public void RemoveBufferedInstantiate1()
	{
		Network.RemoveRPCs(view.owner);
		Network.DestroyPlayerObjects(view.owner);
	}
}
