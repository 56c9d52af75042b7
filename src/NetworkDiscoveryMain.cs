/*
 * Turns a received LAN broadcast into a client connection to the broadcasting host, then resets
 * discovery shortly afterwards through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkDiscoveryMain : NetworkDiscovery {
    NetworkManager manager;
    IEnumerator pendingReset;

    public void Awake()
    {
        manager = GetComponent<NetworkManager>();
    }

    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
		// Joins only from the LAN preparation screen while no client, server or matchmaker is
		// running, and uses the sender's address as the server.
		if(GameStatus.currentSceneState == SceneState.lanPrepare && !NetworkClient.active && !NetworkServer.active && manager.matchMaker == null)
		{
			print (fromAddress);
			print (data);

			manager.networkAddress = fromAddress;
			GameStatus.isGuestPlayer = true;
			GameStatus.startLanFight ();

			manager.StartClient ();

			GameStatus.currentSceneState = SceneState.lanFight;


            resetTheDiscoveryMain();

        }
        // 接受到广播内容的回调，fromAddress这里就是服务器的ip   
    }

    /// <summary>
    /// Waits 0.3 s, stops broadcasting if still acting as client or server, waits another 0.3 s,
    /// then reinitializes discovery for later use.
    /// </summary>
    IEnumerator stopBroadcastInDelay()
    {
        yield return new WaitForSeconds(0.3f);
        if (isClient || isServer)
        {
            StopBroadcast();
            yield return new WaitForSeconds(0.3f);
        }
        Initialize();
    }


    public void resetTheDiscoveryMain()
    {
        // Stops the earlier run, kept in pendingReset, so two resets never overlap.
        StopCoroutine(pendingReset);
        pendingReset = stopBroadcastInDelay();
        StartCoroutine(pendingReset);
    }
}
