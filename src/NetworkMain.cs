/*
 * Drives LAN session setup and teardown from the scene state. A host starts a server and
 * broadcasts, a guest listens through NetworkDiscoveryMain, and Update checks the connection every
 * frame. A lost connection moves to netLost and a decided winner moves to the completion states. A
 * right click while waiting, or a left click in the top-right corner during a fight, returns to
 * the title. Most exit paths also reset discovery.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkMain : MonoBehaviour
{
    NetworkManager manager;
    NetworkDiscoveryMain discoveryMain;

    /// <summary>
    /// Initializes discovery in Awake so it is ready before either start method is called.
    /// </summary>
    void Awake()
    {
        manager = GetComponent<NetworkManager>();
        discoveryMain = GetComponent<NetworkDiscoveryMain>();
        discoveryMain.Initialize();
    }

    // Use this for initialization
    void Start () {
    }

    public void tryStartAsClient()
    {
        print("start get broadcast");
        discoveryMain.StartAsClient();
    }

    /// <summary>
    /// Starts a server rather than a host, advertises it, and then waits in lanWaiting for a guest.
    /// </summary>
    public void tryStartAsServer()
    { 
        manager.StartServer();

        print("start broadcast");
        discoveryMain.StartAsServer();    
		GameStatus.currentSceneState = SceneState.lanWaiting;
    }


   
    // Update is called once per frame
    void Update () {

        switch(GameStatus.currentSceneState)
        {
            case SceneState.lanWaiting:
                if (NetworkServer.active)
                {
                    // Once a player has connected, this side is marked as host and advertising is
                    // reset.
                    if (manager.numPlayers > 0)
                    {
                        GameStatus.isHostPlayer = true;
                        discoveryMain.resetTheDiscoveryMain();    
                    }
                    // Releasing the right mouse button cancels the wait and returns to the title.
                    if (Input.GetMouseButtonUp(1))
                    {
                        manager.StopHost();
                        discoveryMain.resetTheDiscoveryMain();
                        GameStatus.currentSceneState = SceneState.title;

                    }


                }
                else if (NetworkClient.active)
                {
                    if (Input.GetMouseButtonUp(1))
                    {
                        manager.StopHost();
                        discoveryMain.resetTheDiscoveryMain();
                        GameStatus.currentSceneState = SceneState.title;
                    }
                }
                break;
            case SceneState.lanFight:

				// A guest whose client is no longer active treats this as a lost connection.
				if( GameStatus.isGuestPlayer && (!NetworkClient.active ) )
				{ 
					Debug.Log ("网络链接丢失");
					GameStatus.playSound (2);
					manager.StopHost ();
					discoveryMain.resetTheDiscoveryMain ();
					GameStatus.currentSceneState = SceneState.netLost;

				}

				if( GameStatus.isHostPlayer)
				{
                    if (NetworkServer.active)
                    {
                        // The host treats zero connected players, or a server that is no longer
                        // active, as a lost connection.
                        if (manager.numPlayers == 0)
                        {
							Debug.Log ("网络链接丢失");
							GameStatus.playSound (2);
							manager.StopHost ();
							discoveryMain.resetTheDiscoveryMain ();
							GameStatus.currentSceneState = SceneState.netLost;
                        }
                    }
                    else
                    {
						Debug.Log ("网络链接丢失");
						GameStatus.playSound (2);
						manager.StopHost ();
						discoveryMain.resetTheDiscoveryMain ();
						GameStatus.currentSceneState = SceneState.netLost;
                    }

				}

                // A decided winner resets discovery. The guest disconnects at once, while the host
                // stays up in netGameCompleteServerWait so NetPublicStatus can still deliver the
                // result.
                if (GameStatus.winner > 0 )
                {
                    discoveryMain.resetTheDiscoveryMain();
                    if (GameStatus.isGuestPlayer)
                    {
						manager.StopHost();
                        GameStatus.currentSceneState = SceneState.netGameComplete;
                    }
                    else if(GameStatus.isHostPlayer)
                    {
                        GameStatus.currentSceneState = SceneState.netGameCompleteServerWait;
                    }

                }

				// A left click at or beyond pixel (1200, 640), measured from the bottom-left of
				// the screen, quits to the title.
				if (Input.GetMouseButtonUp(0)) {
					if(Input.mousePosition.x >=1200)
					{
						if(Input.mousePosition.y >=640)
						{
                            manager.StopHost();
                            discoveryMain.resetTheDiscoveryMain();
							GameStatus.currentSceneState = SceneState.title;

						}
					}
				} 

                break;
            case SceneState.netGameCompleteServerWait:

                // The host shuts down only after the guest has left.
                if (GameStatus.isHostPlayer)
                {
                    if (manager.numPlayers == 0)
                    {
                        manager.StopHost();
                        GameStatus.currentSceneState = SceneState.netGameComplete;
                    }
                }
                break;
            case SceneState.netGameComplete:

                break;

		}



    }


	/// <summary>
	/// Stops the session and returns to the title without resetting discovery.
	/// </summary>
	public void disconnectLanGame()
	{
		manager.StopHost ();
		GameStatus.currentSceneState = SceneState.title;
	}

}
