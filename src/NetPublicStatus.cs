/*
 * Mirrors shared match state between a hosting peer and one guest using UNET sync variables, sync
 * lists and commands. Each frame of a LAN fight, the host copies positions, hit points, wood
 * counts, tent health and the wood layout from GameStatus into synced fields. The guest reads
 * those fields back into GameStatus and uploads its own player's position by command. Positions
 * travel as integers scaled by 100 and offset by 640 and 360, and a wood-change flag plus a reply
 * command form a handshake that tells the guest when to rebuild its wood list. The Network*
 * setters mark dirty bits, which OnSerialize and OnDeserialize use to send only changed fields in
 * an order both sides share.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;


public class NetPublicStatus : NetworkBehaviour
{	[SyncVar]  public int x1;  
	[SyncVar]  public int y1;  
	/// <summary>
	/// x2/y2 carry player[1]'s position from host to guest, encoded as round(x*100+640) and
	/// round(y*100+360); for example, world x = 1.25 gives 765.
	/// </summary>
	[SyncVar]  public int x2;  
	[SyncVar]  public int y2;  
	/// <summary>
	/// Stays 0 while the match is undecided; the guest reacts to 1 and 2 with distinct sounds.
	/// </summary>
	[SyncVar]  public int winner;  
	[SyncVar]  public int campHP;  
	[SyncVar]  public int humanHP;  
	[SyncVar]  public int ghostHP;  
	[SyncVar]  public int woodCount;  
    /// <summary>
    /// The host sets this to 1 whenever it republishes the wood list, and CmdGetWoodChangeReply
    /// sets it back to 0; the guest rebuilds its wood list while it is above 0.
    /// </summary>
    [SyncVar]  public int woodChangeFlag; 
    /// <summary>
    /// Set to true only through CmdClientKnowResult in this class.
    /// </summary>
    [SyncVar] public bool clientKnowResult = false;

    [SyncVar] public int serverVersion;
    /// <summary>
    /// Seconds the guest has accumulated since it last copied campHP; this drives a once-per-second
    /// refresh instead of a per-frame one.
    /// </summary>
    public float sync_CD = 0f;

    /// <summary>
    /// Keys that link each sync list and command to its handler. They are assigned in the static
    /// constructor, and the command keys are written into every outgoing command message.
    /// </summary>
    private static int kListtentHP;
    private static int kListwoodPositionInt;
    private static int kCmdCmdUploadValue;
    private static int kCmdCmdClearValue;
    private static int kCmdCmdGetWoodChangeReply;
    private static int kCmdCmdClientKnowResult;

    /// <summary>
    /// tentHP holds one hit-point entry per tent; woodPositionInt holds each wood piece packed as
    /// x*10000 + y, using the same encoded units as x2/y2.
    /// </summary>
    public SyncListInt tentHP = new SyncListInt();
	public SyncListInt woodPositionInt = new SyncListInt();

	public GUIStyle font1 = new GUIStyle();//字体


	// Use this for initialization
	void Start () {
		// Sets up a black 32-point text style with no background.
		font1.normal.background = null;    
		font1.normal.textColor = Color.black;  
		font1.fontSize = 32;

		// Seeds four tent entries of 96 hit points. The tent loops in Update index up to
		// GameStatus.tentCount - 1, so they rely on tentCount not exceeding the list length.
		tentHP.Add(96);
		tentHP.Add(96);
		tentHP.Add(96);
		tentHP.Add(96);

    }
	
	// Update is called once per frame
	void Update () {

		// Only lanFight and netGameCompleteServerWait sync anything here, but the teardown check
		// after the switch runs in every state.
		switch(GameStatus.currentSceneState)
		{       
			case SceneState.lanFight:

				if(GameStatus.isGuestPlayer)
				{

				 	// The guest takes host-authored values into its local GameStatus. Player 0's
				 	// position is not overwritten, because the guest drives it and uploads it
				 	// further down.
				 	GameStatus.player[0].hp = humanHP;
					GameStatus.player[0].woodCollectCount = woodCount;

				 	GameStatus.player[1].hp = ghostHP;
					// Decodes the host's encoding: x2 = 765 gives 765*0.01 - 6.4 = 1.25.
					GameStatus.player[1].position = new Vector2 (x2 * 0.01f-6.4f, y2 * 0.01f-3.6f);


					for(int u=1;u<=GameStatus.tentCount;u++)
					{
						GameStatus.tentHP[u-1]=  tentHP[u-1];
					}

					// Until the server's reset of the flag arrives, the guest sends the reply and
					// rebuilds the list on every frame, so repeated rebuilds from the same list
					// are expected.
					if(woodChangeFlag > 0)
					{
						CallCmdGetWoodChangeReply();

						GameStatus.sceneWoodList.Clear ();
						// Unpacks each entry with integer division and remainder: 7400310 / 10000
						// = 740 and 7400310 % 10000 = 310, which gives world (1.0, -0.5). The
						// split only holds while the encoded y stayed within 0..9999.
						for(int i = 1;i<=woodPositionInt.Count;i++)
						{ 
							GameStatus.sceneWoodList.Add (
								new Wood(new Vector2( ( woodPositionInt[i-1]/10000-640)*0.01f,  (woodPositionInt[i-1]%10000-360) *0.01f  ))
							);
						}
					}

						// Subtracting 1 instead of resetting keeps the overshoot, so 1.02 s leaves
						// 0.02 s toward the next refresh. The old camp HP is handed to
						// refreshCampLightTex along with the new value in GameStatus.
						sync_CD += Time.deltaTime;
						if(sync_CD>1f)
						{
							sync_CD -= 1f;

							int oldCampHP = GameStatus.campHP;
							GameStatus.campHP = campHP;
							GameStatus.refreshCampLightTex (oldCampHP);

						}


				}

					
				// Records a decided result on the guest. Winners 1 and 2 each play sound 16 plus a
				// result-specific sound, while any other positive value is recorded without sound.
				// This repeats on every lanFight frame while winner stays positive.
				if( winner > 0 && GameStatus.isGuestPlayer)
				{
					GameStatus.winner =  winner;
					if(winner == 1)
					{
						GameStatus.playSound (16);
						GameStatus.playSound (15);
					}
					else if(winner == 2)
					{
						GameStatus.playSound (16);
						GameStatus.playSound (11);
					}

				}



					
				// The host applies a pending guest upload, then zeroes x1/y1 so the same upload is
				// not applied twice. An encoded x of 0 or less, meaning a world x at or left of
				// about -6.4, counts as no upload.
				if(x1 > 0 && GameStatus.isHostPlayer)
				{
					GameStatus.player[0].position = new Vector2 (x1 * 0.01f-6.4f, y1 * 0.01f-3.6f);
					Networkx1 = 0;
					Networky1 = 0;
				}

				// The host publishes its authoritative state through the Network* setters, which
				// set the dirty bits that OnSerialize reads; assigning the fields directly would
				// bypass them.
				if(GameStatus.isHostPlayer)
				{
					Networkx2 = Mathf.RoundToInt (GameStatus.player[1].position.x * 100 + 640); 
					Networky2 = Mathf.RoundToInt (GameStatus.player[1].position.y * 100 + 360);
					NetworkcampHP = GameStatus.campHP;
					NetworkhumanHP = GameStatus.player [0].hp;
					NetworkwoodCount = GameStatus.player[0].woodCollectCount;
					NetworkghostHP = GameStatus.player[1].hp;

					for(int u=1;u<=GameStatus.tentCount;u++)
					{
						tentHP[u-1] =  GameStatus.tentHP[u-1];
					}


					// Clearing woodListHasChanged before rebuilding means each change is published
					// once, and raising the flag tells the guest to rebuild.
					if( GameStatus.woodListHasChanged )
					{
						GameStatus.woodListHasChanged = false;

						NetworkwoodChangeFlag = 1;

						woodPositionInt.Clear ();

						for(int i = 1;i<=GameStatus.sceneWoodList.Count;i++)
						{ 
							// Packs each piece: world (1.0, -0.5) encodes to 740 and 310, which is
							// stored as 740*10000 + 310 = 7400310.
							woodPositionInt.Add (
								Mathf.RoundToInt( GameStatus.sceneWoodList[i-1].position.x*100 + 640) * 10000 + 
								Mathf.RoundToInt( GameStatus.sceneWoodList[i-1].position.y*100 + 360)
							);
						}

					} 



				}
				else if(GameStatus.isGuestPlayer)
				{
					// The guest sends its player position every frame, in the same encoding the
					// host decodes from x1/y1.
					CallCmdUploadValue (
						Mathf.RoundToInt( GameStatus.player[0].position.x*100 +640), 
						Mathf.RoundToInt( GameStatus.player[0].position.y*100 + 360)
					);
				} 



                break;

            // After the fight, the host keeps syncing the same state while it waits, and also
            // publishes the result.
            case SceneState.netGameCompleteServerWait:

                if (GameStatus.isHostPlayer)
                {
                    GameActionStatus.checkPlayerControl();

                    Networkx2 = Mathf.RoundToInt(GameStatus.player[1].position.x * 100 + 640);
                    Networky2 = Mathf.RoundToInt(GameStatus.player[1].position.y * 100 + 360);
                    NetworkcampHP = GameStatus.campHP;
                    NetworkhumanHP = GameStatus.player[0].hp;
                    NetworkwoodCount = GameStatus.player[0].woodCollectCount;
                    NetworkghostHP = GameStatus.player[1].hp;

                    for (int u = 1; u <= GameStatus.tentCount; u++)
                    {
                        tentHP[u - 1] = GameStatus.tentHP[u - 1];
                    }


                    // This is the same wood publishing as in lanFight, so wood changes made after
                    // the result still reach the guest.
                    if (GameStatus.woodListHasChanged)
                    {
                        GameStatus.woodListHasChanged = false;

                        NetworkwoodChangeFlag = 1;

                        woodPositionInt.Clear();

                        for (int i = 1; i <= GameStatus.sceneWoodList.Count; i++)
                        {
                            woodPositionInt.Add(
                                Mathf.RoundToInt(GameStatus.sceneWoodList[i - 1].position.x * 100 + 640) * 10000 +
                                Mathf.RoundToInt(GameStatus.sceneWoodList[i - 1].position.y * 100 + 360)
                            );
                        }

                    }

                    // The guest's lanFight branch copies a positive winner into GameStatus.winner.
                    Networkwinner = GameStatus.winner;
                }
                break;
		}



		// Removes this networked object once neither a server nor a client is active, whatever the
		// scene state.
		if (!(NetworkServer.active || NetworkClient.active))
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Runs on the server and stores the guest's encoded position, which the host branch of Update
	/// then applies and zeroes.
	/// </summary>
	[Command]
	public void CmdUploadValue(int _x1,int _y1)
	{
		Networkx1 = _x1;
		Networky1 = _y1;
	}
		
	/// <summary>
	/// Clears the upload slot and returns winner to its undecided value of 0.
	/// </summary>
	[Command]
	public void CmdClearValue()
	{ 
		print ("cmdclearvalue");
		Networkx1 = 0;
		Networky1 = 0;
		Networkwinner = 0;
	}

	/// <summary>
	/// Server side of the wood handshake: clearing the flag stops the guest from rebuilding its
	/// wood list.
	/// </summary>
	[Command]
	public void CmdGetWoodChangeReply()
	{
		NetworkwoodChangeFlag = 0;
	}

    [Command]
    public void CmdClientKnowResult()
    {
        NetworkclientKnowResult = true;
    }


    /// <summary>
    /// The setter goes through SetSyncVar with bit 1&lt;&lt;0 = 1, and each Network* property below
    /// takes the next bit. These bits must match the masks tested in OnSerialize and OnDeserialize.
    /// </summary>
    public int Networkx1
    {
        get { return x1; }
        [param: In] 
		set { base.SetSyncVar(value, ref  x1, 1<<0 ); }
    }

    public int Networky1
    {
        get { return y1; }
        [param: In]
        set { base.SetSyncVar(value, ref  y1, 1<<1 ); }
    }


    public int Networkx2
    {
        get { return x2; }
        [param: In]
        set { base.SetSyncVar(value, ref  x2, 1<<2 ); }
    }

    public int Networky2
    {
        get { return y2; }
        [param: In]
        set { base.SetSyncVar(value, ref  y2, 1<<3 ); }
    }


    public int Networkwinner
    {
        get { return winner; }
        [param: In]
        set { base.SetSyncVar(value, ref  winner, 1<<4 ); }
    }

    public int NetworkcampHP
    {
        get { return campHP; }
        [param: In]
        set { base.SetSyncVar(value, ref  campHP, 1<<5 ); }
    }

    public int NetworkhumanHP
    {
        get { return humanHP; }
        [param: In]
        set { base.SetSyncVar(value, ref  humanHP, 1<<6 ); }
    }

    public int NetworkghostHP
    {
        get { return ghostHP; }
        [param: In]
        set { base.SetSyncVar(value, ref  ghostHP, 1<<7 ); }
    }

    public int NetworkwoodCount
    {
        get { return woodCount; }
        [param: In]
        set { base.SetSyncVar(value, ref  woodCount, 1<<8 ); }
    }

    public int NetworkwoodChangeFlag
    {
        get { return woodChangeFlag; }
        [param: In]
        set { base.SetSyncVar(value, ref  woodChangeFlag, 1<<9 ); }
    }


    /// <summary>
    /// The only bool sync var; it is serialized with Write/ReadBoolean rather than as a packed
    /// integer.
    /// </summary>
    public bool NetworkclientKnowResult
    {
        get { return clientKnowResult; }
        [param: In]
        set { base.SetSyncVar(value, ref  clientKnowResult, 1 << 10); }
    }

    public int NetworkserverVersion
    {
        get { return serverVersion; }
        [param: In]
        set { base.SetSyncVar(value, ref  serverVersion, 1 << 11); }
    }

    /// <summary>
    /// Handlers for incoming sync list updates on a client. Each one passes the message to the
    /// list, which applies the change itself.
    /// </summary>
    protected static void InvokeSyncListtentHP(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList tentHP called on server.");
            return;
        }
        ((NetPublicStatus)obj).tentHP.HandleMsg(reader);
    }

    protected static void InvokeSyncListwoodPositionInt(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("SyncList woodPositionInt called on server.");
            return;
        }
        ((NetPublicStatus)obj).woodPositionInt.HandleMsg(reader);
    }

    /// <summary>
    /// Reads the two arguments in the order CallCmdUploadValue wrote them. The packed uints are
    /// cast back to int, so negative encoded coordinates survive the round trip.
    /// </summary>
    protected static void InvokeCmdCmdUploadValue(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdUploadValue called on client.");
            return;
        }
        ((NetPublicStatus)obj).CmdUploadValue((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdClearValue(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdClearValue called on client.");
            return;
        }
        ((NetPublicStatus)obj).CmdClearValue();
    }

	protected static void InvokeCmdCmdGetWoodChangeReply(NetworkBehaviour obj, NetworkReader reader)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError("Command CmdGetWoodChangeReply called on client.");
			return;
		}
		((NetPublicStatus)obj).CmdGetWoodChangeReply();
	}

    protected static void InvokeCmdCmdClientKnowResult(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdClientKnowResult called on client.");
            return;
        }
        ((NetPublicStatus)obj).CmdClientKnowResult();
    }

    /// <summary>
    /// On a host the command runs directly rather than being sent. Otherwise it builds a message
    /// from two header shorts, the command key, this object's netId and the arguments, then sends
    /// it on channel 0.
    /// </summary>
    public void CallCmdUploadValue(int _x1, int _y1)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUploadValue called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdUploadValue(_x1, _y1);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdUploadValue);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)_x1);
        writer.WritePackedUInt32((uint)_y1);
        SendCommandInternal(writer, 0, "CmdUploadValue");
    }

    /// <summary>
    /// Follows the same pattern as CallCmdUploadValue, but with no arguments after the netId.
    /// </summary>
    public void CallCmdClearValue()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdClearValue called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdClearValue();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdClearValue);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdClearValue");
    }

	public void CallCmdGetWoodChangeReply()
	{
		if (!NetworkClient.active)
		{
			Debug.LogError("Command function CmdGetWoodChangeReply called on server.");
			return;
		}
		if (base.isServer)
		{
			CmdGetWoodChangeReply();
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write((short)5);
		writer.WritePackedUInt32((uint)kCmdCmdGetWoodChangeReply);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		SendCommandInternal(writer, 0, "CmdGetWoodChangeReply");
	}

    public void CallCmdClientKnowResult()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdClientKnowResult called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdClientKnowResult();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdClientKnowResult);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdClientKnowResult");
    }

    /// <summary>
    /// Registers every command and sync list handler under its fixed key before any instance
    /// exists. A peer's messages reach these handlers only if it uses the same keys.
    /// </summary>
    static NetPublicStatus()
    {

        kCmdCmdUploadValue = -1927224904;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetPublicStatus), kCmdCmdUploadValue, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUploadValue));
        kCmdCmdClearValue = 1101743196;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetPublicStatus), kCmdCmdClearValue, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdClearValue));
        kCmdCmdGetWoodChangeReply = 916802351;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetPublicStatus), kCmdCmdGetWoodChangeReply, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdGetWoodChangeReply));

        kCmdCmdClientKnowResult = -633068565;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetPublicStatus), kCmdCmdClientKnowResult, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdClientKnowResult));
        kListtentHP = -1970199847;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(NetPublicStatus), kListtentHP, new NetworkBehaviour.CmdDelegate(InvokeSyncListtentHP));
        kListwoodPositionInt = 325935807;
        NetworkBehaviour.RegisterSyncListDelegate(typeof(NetPublicStatus), kListwoodPositionInt, new NetworkBehaviour.CmdDelegate(InvokeSyncListwoodPositionInt));

        NetworkCRC.RegisterBehaviour("NetPublicStatus", 0);


    }

    /// <summary>
    /// Binds both lists to this behaviour under their keys in Awake, so they are ready before Start
    /// seeds tentHP.
    /// </summary>
    private void Awake()
    {
        tentHP.InitializeBehaviour(this, kListtentHP);
        woodPositionInt.InitializeBehaviour(this, kListwoodPositionInt);
    }

    /// <summary>
    /// A full snapshot writes every field in a fixed order and returns true. Otherwise the dirty
    /// mask is written once, just before the first changed field, followed by each changed field in
    /// bit order. For example, with only campHP and ghostHP dirty, the mask 32 | 128 = 160 is
    /// written, then campHP, then ghostHP. If nothing is dirty, only the mask is written and false
    /// is returned.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.WritePackedUInt32((uint)x1);
            writer.WritePackedUInt32((uint)y1);
            writer.WritePackedUInt32((uint)x2);
            writer.WritePackedUInt32((uint)y2);
            writer.WritePackedUInt32((uint)winner);
            writer.WritePackedUInt32((uint)campHP);
            writer.WritePackedUInt32((uint)humanHP);
            writer.WritePackedUInt32((uint)ghostHP);
            writer.WritePackedUInt32((uint)woodCount);
            writer.WritePackedUInt32((uint)woodChangeFlag);
            writer.Write(clientKnowResult);
            writer.WritePackedUInt32((uint)serverVersion);
            SyncListInt.WriteInstance(writer, tentHP);
            SyncListInt.WriteInstance(writer, woodPositionInt);
            return true;
        }
        bool dirtyBitsWritten = false;
        if ((base.syncVarDirtyBits & 1u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)x1);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)y1);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)x2);
        }
        if ((base.syncVarDirtyBits & 8u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)y2);
        }
        if ((base.syncVarDirtyBits & 16u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)winner);
        }
        if ((base.syncVarDirtyBits & 32u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)campHP);
        }
        if ((base.syncVarDirtyBits & 64u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)humanHP);
        }
        if ((base.syncVarDirtyBits & 128u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)ghostHP);
        }
        if ((base.syncVarDirtyBits & 256u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)woodCount);
        }
        if ((base.syncVarDirtyBits & 512u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)woodChangeFlag);
        }
        if ((base.syncVarDirtyBits & 1024u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.Write(clientKnowResult);
        }
        if ((base.syncVarDirtyBits & 2048u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            writer.WritePackedUInt32((uint)serverVersion);
        }
        // Bits 4096 and 8192 carry the two sync lists, after the twelve sync vars.
        if ((base.syncVarDirtyBits & 4096u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            SyncListInt.WriteInstance(writer, tentHP);
        }
        if ((base.syncVarDirtyBits & 8192u) != 0u)
        {
            if (!dirtyBitsWritten)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirtyBitsWritten = true;
            }
            SyncListInt.WriteInstance(writer, woodPositionInt);
        }
        if (!dirtyBitsWritten)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return dirtyBitsWritten;
    }

    /// <summary>
    /// Mirrors OnSerialize. The initial state reads every field in the same fixed order, and later
    /// updates read the mask first and then only the fields whose bits are set, so these checks
    /// must stay in the writer's order.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            x1 = (int)reader.ReadPackedUInt32();
            y1 = (int)reader.ReadPackedUInt32();
            x2 = (int)reader.ReadPackedUInt32();
            y2 = (int)reader.ReadPackedUInt32();
            winner = (int)reader.ReadPackedUInt32();
            campHP = (int)reader.ReadPackedUInt32();
            humanHP = (int)reader.ReadPackedUInt32();
            ghostHP = (int)reader.ReadPackedUInt32();
            woodCount = (int)reader.ReadPackedUInt32();
            woodChangeFlag = (int)reader.ReadPackedUInt32();
            clientKnowResult = reader.ReadBoolean();
            serverVersion = (int)reader.ReadPackedUInt32();
            SyncListInt.ReadReference(reader, tentHP);
            SyncListInt.ReadReference(reader, woodPositionInt);
            return;
        }
        int dirtyBits = (int)reader.ReadPackedUInt32();
        if ((dirtyBits & 1) != 0)
        {
            x1 = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 2) != 0)
        {
            y1 = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 4) != 0)
        {
            x2 = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 8) != 0)
        {
            y2 = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 16) != 0)
        {
            winner = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 32) != 0)
        {
            campHP = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 64) != 0)
        {
            humanHP = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 128) != 0)
        {
            ghostHP = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 256) != 0)
        {
            woodCount = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 512) != 0)
        {
            woodChangeFlag = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 1024) != 0)
        {
            clientKnowResult = reader.ReadBoolean();
        }
        if ((dirtyBits & 2048) != 0)
        {
            serverVersion = (int)reader.ReadPackedUInt32();
        }
        if ((dirtyBits & 4096) != 0)
        {
            SyncListInt.ReadReference(reader, tentHP);
        }
        if ((dirtyBits & 8192) != 0)
        {
            SyncListInt.ReadReference(reader, woodPositionInt);
        }
    }
}
