/*
 * Runs the per-frame rules of a campfire game in which human and ghost characters fight over
 * light, wood, a camp fire and tents, plus small components that show the shared state as sprites,
 * HP bars and audio. PlayerInfo.update applies light and dark effects, contact damage, wood
 * pickup, camp refuelling or attack, and tent attack or repair, all by reading and writing static
 * GameStatus fields on 0.5-second accumulators. PlayerSpawnMother sends the local client's wood
 * layout and a packed position for player[1] to the server. The server rebuilds its wood list from
 * that data and switches to lanFight. The animation, HP-bar and sound components only read
 * GameStatus each frame and never change game rules. ShadePrecordBank groups the pixels of a
 * 320×180 grid by their distance from its centre.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds one character's rule state; hp, hpmax, atk, def, speed, position, size, isAfraid and
/// isAttack are inherited fields set here.
/// </summary>
public class PlayerInfo : KeepHotSceneUnit
{
    public int uid;
    /// <summary>
    /// Wood carried and not yet delivered: humans pour it into the camp fire, ghosts into a tent.
    /// </summary>
    public int woodCollectCount;
    public HeroJob job = HeroJob.human;
    /// <summary>
    /// Each CD_ field adds up Time.deltaTime and fires its effect once it passes 0.5, then
    /// subtracts 0.5 so any leftover time carries into the next period.
    /// </summary>
    public float CD_light;
    public float CD_dark;
    public float CD_touch;
    public float CD_attackCamp;
    /// <summary>
    /// Neither constructor assigns this field, so it starts at the float default of 0.
    /// </summary>
    public float CD_attackTent;



    /// <summary>
    /// A character starts at full health with every timer at zero; this overload also clears
    /// isAfraid and isAttack.
    /// </summary>
    public PlayerInfo(int uid1, int hpmax1,int atk1,int def1, float speed1, Vector2 position1, Vector2 size1,HeroJob job1)
    {
        uid = uid1;
        hp = hpmax1;
        hpmax = hpmax1;
        atk = atk1;
        def = def1;
        speed = speed1;
        position = position1;
        size = size1;
        job = job1;
        CD_light = 0;
        CD_dark = 0;
        CD_touch = 0;
        CD_attackCamp = 0;
        woodCollectCount = 0;
        isAfraid = false;
        isAttack = false;
    }

    /// <summary>
    /// Sets atk and def to 0 and leaves isAfraid and isAttack at whatever values they already hold.
    /// </summary>
    public PlayerInfo(int uid1, int hpmax1, float speed1, Vector2 position1, Vector2 size1, HeroJob job1)
    {
        uid = uid1;
        hp = hpmax1;
        hpmax = hpmax1;
        atk = 0;
        def = 0;
        speed = speed1;
        position = position1;
        size = size1;
        job = job1;
        CD_light = 0;
        CD_dark = 0;
        CD_touch = 0;
        CD_attackCamp = 0;
        woodCollectCount = 0;
    }

    /// <summary>
    /// Dead characters (hp 0 or below) skip every check. The order matters for humans:
    /// checkTentInteract runs after the other checks and sets their final isAttack, while ghosts
    /// get isAttack from checkGhostAttackAniState, which runs last.
    /// </summary>
    public void update()
    {
        if (hp > 0)
        {
            // Once GameStatus.winResultCD reaches 0.0625, all interaction checks stop for every
            // character.
            if (GameStatus.winResultCD < 0.0625f)
            {
                getDamageByScene();
                getDamageByTouch();
                checkWoodCollect();
                checkCampInteract();
                checkTentInteract();
                if (job == HeroJob.ghost)
                {
                    checkGhostAttackAniState();
                }
            }
        }
    }

    /// <summary>
    /// The light radius is campHP × 0.01, so campHP 300 lights 3 units around campPosition. Humans
    /// heal inside the light and are hurt outside it. Ghosts heal inside a standing tent, are hurt
    /// in the light, and heal anywhere else.
    /// </summary>
    public void getDamageByScene()
    {
        if (job == HeroJob.human)
        {
            if (Vector2.Distance(this.position, GameStatus.campPosition) < GameStatus.campHP * 0.01f)
            {
                //感到安心
                isAfraid = false;
                // Only the timer of the current branch advances; the other timer keeps its
                // leftover time until the character crosses back.
                CD_light += Time.deltaTime;
                if (CD_light > 0.5f)
                {
                    CD_light -= 0.5f;
                    this.hp += StageInfo.lightHeal;
                    if (this.hp > hpmax)
                    {
                        this.hp = hpmax;
                    }
                }
            }
            else
            {
                //感到害怕
                isAfraid = true;
                CD_dark += Time.deltaTime;
                if (CD_dark > 0.5f)
                {
                    CD_dark -= 0.5f;
                    //角色受到黑暗伤害
                    this.hp -= StageInfo.darkDamage;
                    // hp can go below zero here; the game-over check runs only on the tick that
                    // drops it to 0 or lower.
                    if (hp <= 0)
                    {
                        GameStatus.checkIsGameover();
                    }
                }
            }
        }
        else if (job == HeroJob.ghost)
        {
            // The tent is tested before the light, so a ghost in a tent heals even if that tent
            // stands inside the fire's radius.
            if (isInTent() > 0)
            {
                //感到安心
                isAfraid = false;
                // The tent branch and the open-dark branch share CD_dark, so a ghost moving
                // between them keeps one running heal timer.
                CD_dark += Time.deltaTime;
                if (CD_dark > 0.5f)
                {
                    CD_dark -= 0.5f;
                    this.hp += StageInfo.darkHeal;
                    if (hp > hpmax)
                    {
                        hp = hpmax;
                    }
                }
            }
            else if (Vector2.Distance(this.position, GameStatus.campPosition) < GameStatus.campHP * 0.01f)
            {
                //感到害怕
                isAfraid = true;
                CD_light += Time.deltaTime;
                if (CD_light > 0.5f)
                {
                    CD_light -= 0.5f;
                    this.hp -= StageInfo.lightDamage;
                    if (hp <= 0)
                    {
                        GameStatus.checkIsGameover();
                    }
                }
            }
            else
            {
                //安心
                isAfraid = false;

                CD_dark += Time.deltaTime;
                if (CD_dark > 0.5f)
                {
                    CD_dark -= 0.5f;
                    this.hp += StageInfo.darkHeal;
                    if (hp > hpmax)
                    {
                        hp = hpmax;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the 1-based index of the first tent, in array order, whose HP is at least tentMinHP
    /// and whose radius contains this position, or 0 if there is none. The radius is 0.64 ×
    /// √(hp/96), never less than 0.64: tent HP 384 gives 0.64 × 2 = 1.28.
    /// </summary>
    public int isInTent()
    {
        for (int i = 1; i <= GameStatus.tentCount; i++)
        {
            if (GameStatus.tentHP[i - 1] >= GameStatus.tentMinHP && Vector2.Distance(this.position, GameStatus.tentPosition[i - 1]) < Mathf.Max(0.64f, 0.64f * Mathf.Sqrt(GameStatus.tentHP[i - 1] / 96f)))
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses a fixed 0.64 radius that does not depend on campHP, unlike the light radius in
    /// getDamageByScene.
    /// </summary>
    public bool isNearCampFire()
    {
        if (Vector2.Distance(this.position, GameStatus.campPosition) < 0.64f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only slots 0 and 1 are tested as targets, and a dead character there does not count.
    /// </summary>
    public void checkGhostAttackAniState()
    {
        if ((Vector2.Distance(this.position, GameStatus.player[0].position) < 0.64f && GameStatus.player[0].hp > 0) || (Vector2.Distance(this.position, GameStatus.player[1].position) < 0.64f && GameStatus.player[1].hp > 0))
        {
            isAttack = true;
        }
        else if (isNearCampFire())
        {
            isAttack = true;
        }
        else
        {
            isAttack = false;
        }
    }

    /// <summary>
    /// Walks the list from the end so that RemoveAt(i - 1) does not shift any item the loop has yet
    /// to visit.
    /// </summary>
    public void checkWoodCollect()
    {
        for (int i = GameStatus.sceneWoodList.Count; i >= 1; i--)
        {
            // Plain Euclidean distance; a piece is picked up when its centre is within 0.45 units.
            if (Mathf.Sqrt((this.position.x - GameStatus.sceneWoodList[i - 1].position.x) * (this.position.x - GameStatus.sceneWoodList[i - 1].position.x) + (this.position.y - GameStatus.sceneWoodList[i - 1].position.y) * (this.position.y - GameStatus.sceneWoodList[i - 1].position.y)) < 0.45f)
            {
                //角色收入木材
                if (job == HeroJob.human && GameStatus.humanCount == 1)
                {
                    woodCollectCount += 2;
                }
                else
                {
                    woodCollectCount += 1;
                }
                // The count is at least 1 here, so the sound index runs from 2 to 9; a count of 3
                // plays sound 4, and any count of 8 or more plays 9.
                GameStatus.playSound(Mathf.Min(woodCollectCount, 8) + 1);
                GameStatus.sceneWoodList.RemoveAt(i - 1);
                // The scene is topped up only while fewer than 10 pieces remain, one call per
                // piece picked up.
                if (GameStatus.sceneWoodList.Count < 10)
                {
                    GameStatus.addWoodInScene();
                }
                // This flag is set once per pickup so that other code can see the list changed.
                GameStatus.woodListHasChanged = true;
            }
        }
    }

    /// <summary>
    /// The timer runs whether or not a ghost is near, so the first hit can land anywhere from 0 to
    /// 0.5 s after contact. The result of positionIsNearGhost multiplies ghostHurtHuman: a result
    /// of 2 costs 14 HP, and 0 costs nothing.
    /// </summary>
    public void getDamageByTouch()
    {
        if (job == HeroJob.human)
        {
            CD_touch += Time.deltaTime;
            if (CD_touch > 0.5f)
            {
                CD_touch -= 0.5f;
                //年轻人被蹭到了
                hp -= StageInfo.ghostHurtHuman * GameStatus.positionIsNearGhost(this.position);

                if (hp <= 0)
                {
                    GameStatus.checkIsGameover();
                }
            }
        }
        else if (job == HeroJob.ghost)
        {
        }
    }

    /// <summary>
    /// A human near the fire delivers all carried wood at once: 3 pieces × woodHp 40 add 120
    /// campHP, capped at campMaxHp. The HP before the change is passed to refreshCampLightTex.
    /// </summary>
    public void checkCampInteract()
    {
        if (job == HeroJob.human)
        {
            if (isNearCampFire() && woodCollectCount > 0)
            {
                int oldCampHP = GameStatus.campHP;
                GameStatus.campHP += StageInfo.woodHp * woodCollectCount;
                if (GameStatus.campHP > GameStatus.campMaxHp)
                {
                    GameStatus.campHP = GameStatus.campMaxHp;
                }
                woodCollectCount = 0;
                GameStatus.playSound(10);
                GameStatus.refreshCampLightTex(oldCampHP);
            }
        }
        else if (job == HeroJob.ghost)
        {
            // A ghost drains ghostHurtCamp every 0.5 s while near the fire. Any result below
            // campMinHp snaps to 0, and the game-over check runs after every hit, not only at
            // zero.
            if (isNearCampFire())
            {
                CD_attackCamp += Time.deltaTime;
                if (CD_attackCamp > 0.5f)
                {
                    CD_attackCamp -= 0.5f;
                    int oldCampHP = GameStatus.campHP;
                    GameStatus.campHP -= StageInfo.ghostHurtCamp;
                    if (GameStatus.campHP < GameStatus.campMinHp)
                    {
                        GameStatus.campHP = 0;
                    }
                    GameStatus.checkIsGameover();
                    GameStatus.refreshCampLightTex(oldCampHP);
                }
            }
        }
    }

    /// <summary>
    /// A human inside a standing tent is marked as attacking and takes humanHurtTent off it every
    /// 0.5 s. A tent that falls below tentMinHP is set to 0, which also makes isInTent ignore it
    /// from then on.
    /// </summary>
    public void checkTentInteract()
    {
        int tentIndex = 0;
        if (job == HeroJob.human)
        {
            tentIndex = isInTent();
            if (tentIndex > 0)
            {
                //角色正在冲击营帐
                isAttack = true;
                CD_attackTent += Time.deltaTime;
                if (CD_attackTent > 0.5f)
                {
                    CD_attackTent -= 0.5f;
                    GameStatus.tentHP[tentIndex - 1] -= StageInfo.humanHurtTent;
                    if (GameStatus.tentHP[tentIndex - 1] < GameStatus.tentMinHP)
                    {
                        GameStatus.tentHP[tentIndex - 1] = 0;
                    }
                }
            }
            else
            {
                isAttack = false;
            }
        }
        else if (job == HeroJob.ghost)
        {
            tentIndex = isInTent();
            if (tentIndex > 0 && woodCollectCount > 0)
            {
                // Wood is spent one piece at a time, woodHp each, until the ghost runs out or the
                // tent is full. With the tent at tentMaxHp − 50 and 3 pieces carried, 2 pieces are
                // used, HP is capped at the maximum and 1 piece is kept.
                while (woodCollectCount > 0 && GameStatus.tentHP[tentIndex - 1] < GameStatus.tentMaxHp)
                {
                    woodCollectCount -= 1;
                    GameStatus.tentHP[tentIndex - 1] += StageInfo.woodHp;
                    if (GameStatus.tentHP[tentIndex - 1] > GameStatus.tentMaxHp)
                    {
                        GameStatus.tentHP[tentIndex - 1] = GameStatus.tentMaxHp;
                    }
                }
            }
        }
    }
}

/// <summary>
/// Network player object that sends the starting layout from client to server and spawns
/// publicPrefab with client authority.
/// </summary>
public class PlayerSpawnMother : NetworkBehaviour
{
    public GameObject publicPrefab;

    /// <summary>
    /// Command id written into each outgoing message and used to register the handler; both ends
    /// must use the same value.
    /// </summary>
    private static int kCmdCmdSpawn;

    /// <summary>
    /// Packs player[1]'s position into one int as round(x·100 + 640)·10000 + round(y·100 + 360).
    /// For (1.5, −0.2) this gives 790·10000 + 340 = 7900340, which CmdSpawn decodes back to (1.5,
    /// −0.2). The y part must stay between 0 and 9999 to decode correctly.
    /// </summary>
    public override void OnStartLocalPlayer()   //生成游戏物体
    {
        CallCmdSpawn(GameStatus.getWoodPositionXmlStr(), Mathf.RoundToInt(GameStatus.player[1].position.x * 100 + 640) * 10000 + Mathf.RoundToInt(GameStatus.player[1].position.y * 100 + 360));
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// Runs on the server. It spawns the prefab for the calling connection, starts the LAN fight,
    /// and replaces player[1]'s position and the wood list with the values received.
    /// </summary>
    [Command]
    public void CmdSpawn(string wpxml,int ghostPositionInt)
    {
        //在服务器上生成游戏物体

        System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();//声明一个System.Xml.XmlDocument对象
        // With no resolver set, external references in the received XML are not fetched.
        xdoc.XmlResolver = null;
        xdoc.LoadXml(wpxml);
        int woodPositionInt;
        //生成游戏物体
        GameObject go = Instantiate(publicPrefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
        //在所有客户端上生成游戏物体
        NetworkServer.SpawnWithClientAuthority(go, connectionToClient);

        // startLanFight runs before the received ghost position and wood list are written, and the
        // state changes to lanFight only after both are in place.
        GameStatus.startLanFight();
        GameStatus.player[1].position = new Vector2((ghostPositionInt / 10000 - 640) * 0.01f, (ghostPositionInt % 10000 - 360) * 0.01f);
        GameStatus.sceneWoodList.Clear();
        // Reads at most min(maxWoodCount, initWoodCount) elements named "e", each packed like the
        // ghost position. A missing or unparsable element is logged and skipped, so the list can
        // end up shorter than requested.
        for (int i = 1; i <= Mathf.Min(GameStatus.maxWoodCount, GameStatus.initWoodCount); i++)
        {
            try
            {
                woodPositionInt = int.Parse(xdoc.GetElementsByTagName("e")[i - 1].InnerText);
                GameStatus.sceneWoodList.Add(new Wood(new Vector2((woodPositionInt / 10000 - 640) * 0.01f, (woodPositionInt % 10000 - 360) * 0.01f)));
                Debug.Log("good length = " + wpxml.Length);
            }
            catch
            {
                Debug.Log("bad length = " + wpxml.Length);
                Debug.Log("i=" + i);
            }
        }
        GameStatus.currentSceneState = SceneState.lanFight;
    }

    /// <summary>
    /// The argument read order must match the write order in CallCmdSpawn: the wood string, then
    /// the packed position.
    /// </summary>
    protected static void InvokeCmdCmdSpawn(NetworkBehaviour obj, NetworkReader reader)
    {
        // A server-only handler: when no server is active it logs and returns without running the
        // command.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawn called on client.");
            return;
        }
        ((PlayerSpawnMother)obj).CmdSpawn(reader.ReadString(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// On a host the command runs directly. Otherwise the message is written as header values,
    /// command id, netId, the wood string and the packed position, and the read order in
    /// InvokeCmdCmdSpawn must match this.
    /// </summary>
    public void CallCmdSpawn(string wpxml, int ghostPositionInt)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawn called on server.");
            return;
        }
        if (base.isServer)
        {
            CmdSpawn(wpxml, ghostPositionInt);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSpawn);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(wpxml);
        // A negative packed value survives the cast to uint and back to int unchanged.
        writer.WritePackedUInt32((uint)ghostPositionInt);
        SendCommandInternal(writer, 0, "CmdSpawn");
    }

    /// <summary>
    /// Runs once per type load and registers InvokeCmdCmdSpawn under kCmdCmdSpawn before any
    /// command can arrive.
    /// </summary>
    static PlayerSpawnMother()
    {
        kCmdCmdSpawn = 1549741627;
        NetworkBehaviour.RegisterCommandDelegate(typeof(PlayerSpawnMother), kCmdCmdSpawn, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSpawn));
        NetworkCRC.RegisterBehaviour("PlayerSpawnMother", 0);
    }
}
/// <summary>
/// Bucket r lists every grid cell whose distance from (160, 90), rounded, equals r. The farthest
/// corner, (0, 0), is √(160² + 90²) ≈ 183.6 away, which rounds to 184, so 185 buckets cover the
/// whole 320×180 grid.
/// </summary>
public class ShadePrecordBank
{
    //半径0～184的区域，分别存储了一组坐标值整数的列表
    public static Cord2List[] lists=new Cord2List[185];

    /// <summary>
    /// Must run before lists is read. Each call makes new empty buckets, so calling it again does
    /// not add duplicate cells.
    /// </summary>
    public static void initLists()
    {
        for (int i = 1; i <= 185; i++)
        {
            lists[i - 1] = new Cord2List();
        }
        int radius;
        for (int x = 0;x<320;x++)
        {
            for(int y = 0; y < 180; y++)
            {
                // Example: cell (163, 94) lies √(9 + 16) = 5 from the centre and goes into bucket
                // 5.
                radius = Mathf.RoundToInt(Mathf.Sqrt((x - 160) * (x - 160) + (y - 90) * (y - 90)));
                if (radius<0 || radius > 184)
                {
                    Debug.Log(radius);
                }
                try
                {
                    lists[radius].cord2s.Add(new Cord2(x, y));
                }
                catch
                {
                    Debug.Log("inner wrong");
                    break;
                }
            }
        }
    }

}
/// <summary>
/// Plays queued sound effects: each true flag in GameStatus.isSoundStart triggers one Play on the
/// matching source and is then cleared, so a request is consumed once. The array size comes from
/// GameStatus.soundCount when the component is created.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public GameObject[] soundList = new GameObject[GameStatus.soundCount];

    // Use this for initialization
    void Start()
    {
        for (int i = 1; i <= GameStatus.soundCount; i++)
        {
            // Stops every source at startup so none plays until its flag is set.
            soundList[i - 1].GetComponent<AudioSource>().Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 1; i <= GameStatus.soundCount; i++)
        {
            if (GameStatus.isSoundStart[i - 1])
            {
                soundList[i - 1].GetComponent<AudioSource>().Play();
                GameStatus.isSoundStart[i - 1]=false;
            }
        }
    }
}
/// <summary>
/// Game tuning values. Damage and heal amounts apply once per 0.5 s tick in PlayerInfo, so
/// darkDamage 3 costs a human 6 HP per second outside the light.
/// </summary>
public class StageInfo
{
    public const float roleSpeed = 1.5f;
    public static int lightDamage = 5;
    public static int darkDamage = 3;
    public static int lightHeal = 5;
    public static int darkHeal = 5;
    public static int woodHp = 40;
    public static int ghostHurtCamp = 5;
    public static int campNatureDrop = 20;
    public static int campNatureDropCD = 3;
    public static float campNatureDropPct = 0.9f;
    public static int humanHurtTent = 10;
    public static int ghostHurtHuman = 7;
    public static int tentReviveHP = 96;
}
/// <summary>
/// A piece of moving text on screen. Its uid comes from a shared counter that drops by 2000 once it
/// passes 2000, so after that it stays between 1 and 2000.
/// </summary>
public class TextBullet
{

    public string text = string.Empty;
    public Rect position;
    public float speed;
    public Color color;
    public int uid;

    public TextBullet(string text1, Rect position1, Color color1,float speed1=80)
    {
        text = text1;
        position = position1;
        color = color1;
        speed = speed1;
        uid = GameStatus.currentTextBulletUid;
        GameStatus.currentTextBulletUid += 1;
        if (GameStatus.currentTextBulletUid > 2000)
        {
            GameStatus.currentTextBulletUid -= 2000;
        }
    }
}
/// <summary>
/// Pulses the fire sprite while player slot 2 or 3 is within 0.64 of the camp. When campHP is below
/// campMinHp the colour is not updated and keeps its last value.
/// </summary>
public class AniCampFire : MonoBehaviour
{
    SpriteRenderer sr;

    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.campHP >= GameStatus.campMinHp)
        {
            bool willWarn = false;
            for (int i = 2; i <= 3; i++)
            {
                if (Vector2.Distance(GameStatus.player[i].position, GameStatus.campPosition) < 0.64f)
                {
                    willWarn = true;
                    break;
                }
            }
            if (willWarn)
            {
                // The cosine swings red and green between 0.4 and 1.0 while blue stays at 1, with
                // a period of 2π/8, about 0.79 s.
                sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
            }
            else
            {
                sr.color = new Color(1,1,1);
            }
        }
    }
}
/// <summary>
/// Copies player[2]'s isAfraid and isAttack flags into the animator and faces the sprite according
/// to GameActionStatus.angle[2].
/// </summary>
public class AniScriptGhost1 : MonoBehaviour
{
    Animator ani;

    // Use this for initialization
    void Start()
    {
        ani = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        ani.SetBool("isAffraid1", GameStatus.player[2].isAfraid);
        ani.SetBool("isAttack1", GameStatus.player[2].isAttack);

        // The currentGameTime > 1 check keeps the death animation off during the first second,
        // even if hp reads 0.
        if (GameStatus.player[2].hp <= 0 && GameStatus.currentGameTime > 1f)
        {
            ani.SetBool("isDead", true);
        }
        else
        {
            ani.SetBool("isDead", false);
        }
        //转向
        if (GameActionStatus.angle[2] > 90 && GameActionStatus.angle[2] < 270)
        {
            transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
        else
        {
            transform.localScale = new Vector3(-0.7f, 0.7f, 1);
        }
    }
}
/// <summary>
/// Same as AniScriptGhost1, but for player[3] and angle[3].
/// </summary>
public class AniScriptGhost2 : MonoBehaviour
{
    Animator ani;

    // Use this for initialization
    void Start()
    {
        ani = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        ani.SetBool("isAffraid1", GameStatus.player[3].isAfraid);
        ani.SetBool("isAttack1", GameStatus.player[3].isAttack);

        if (GameStatus.player[3].hp <= 0 && GameStatus.currentGameTime > 1f)
        {
            ani.SetBool("isDead", true);
        }
        else
        {
            ani.SetBool("isDead", false);
        }
        //转向
        if (GameActionStatus.angle[3] > 90 && GameActionStatus.angle[3] < 270)
        {
            transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }
        else
        {
            transform.localScale = new Vector3(-0.7f, 0.7f, 1);
        }
    }
}
/// <summary>
/// Drives player[0]'s animator and pulses the sprite while positionIsNearGhost reports a value
/// above 0 for that position.
/// </summary>
public class AniScriptHuman1 : MonoBehaviour
{
    Animator ani;
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        ani = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        ani.SetBool("isAffraid", GameStatus.player[0].isAfraid);
        ani.SetBool("isAttack", GameStatus.player[0].isAttack);
        if (GameStatus.player[0].hp <= 0 && GameStatus.currentGameTime > 1f)
        {
            ani.SetBool("isDead", true);
        }
        else
        {
            ani.SetBool("isDead", false);
        }

        if (GameStatus.positionIsNearGhost(GameStatus.player[0].position) > 0)
        {
            sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
        }
        else
        {
            sr.color = new Color(1,1,1);
        }
    }
}
/// <summary>
/// Drives player[1] only when humanCount is above 1; otherwise the animator and colour are not
/// touched.
/// </summary>
public class AniScriptHuman2 : MonoBehaviour
{
    Animator ani;
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        ani = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.humanCount > 1)
        {
            ani.SetBool("isAffraid", GameStatus.player[1].isAfraid);
            ani.SetBool("isAttack", GameStatus.player[1].isAttack);
            if (GameStatus.player[1].hp <= 0 && GameStatus.currentGameTime > 1f)
            {
                ani.SetBool("isDead", true);
            }
            else
            {
                ani.SetBool("isDead", false);
            }

            if (GameStatus.positionIsNearGhost(GameStatus.player[1].position) > 0)
            {
                sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
            }
            else
            {
                sr.color = new Color(1, 1, 1);
            }
        }
    }
}
/// <summary>
/// Pulses tent 0 while any of the first humanCount players is inside its radius, using the same
/// HP-scaled radius as PlayerInfo.isInTent. A tent below tentMinHP is left unchanged.
/// </summary>
public class AniScriptTent1 : MonoBehaviour
{
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.tentHP[0] >= GameStatus.tentMinHP)
        {
            bool willWarn = false;
            for (int i = 1; i <= GameStatus.humanCount; i++)
            {
                if (Vector2.Distance(GameStatus.player[i - 1].position, GameStatus.tentPosition[0]) < Mathf.Max(0.64f, 0.64f * Mathf.Sqrt(GameStatus.tentHP[0] / 96f)))
                {
                    willWarn = true;
                    break;
                }
            }
            if (willWarn)
            {
                sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
            }
            else
            {
                sr.color = new Color(1,1,1);
            }
        }
    }
}
/// <summary>
/// Same rule as AniScriptTent1, applied to tent index 1.
/// </summary>
public class AniScriptTent2 : MonoBehaviour
{
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.tentHP[1] >= GameStatus.tentMinHP)
        {
            bool willWarn = false;
            for (int i = 1; i <= GameStatus.humanCount; i++)
            {
                if (Vector2.Distance(GameStatus.player[i - 1].position, GameStatus.tentPosition[1]) < Mathf.Max(0.64f, 0.64f * Mathf.Sqrt(GameStatus.tentHP[1] / 96f)))
                {
                    willWarn = true;
                    break;
                }
            }
            if (willWarn)
            {
                sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
            }
            else
            {
                sr.color = new Color(1,1,1);
            }
        }
    }
}
/// <summary>
/// Same rule as AniScriptTent1, applied to tent index 2.
/// </summary>
public class AniScriptTent3 : MonoBehaviour
{
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.tentHP[2] >= GameStatus.tentMinHP)
        {
            bool willWarn = false;
            for (int i = 1; i <= GameStatus.humanCount; i++)
            {
                if (Vector2.Distance(GameStatus.player[i - 1].position, GameStatus.tentPosition[2]) < Mathf.Max(0.64f, 0.64f * Mathf.Sqrt(GameStatus.tentHP[2] / 96f)))
                {
                    willWarn = true;
                    break;
                }
            }
            if (willWarn)
            {
                sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
            }
            else
            {
                sr.color = new Color(1,1,1);
            }
        }
    }
}
/// <summary>
/// Same rule as AniScriptTent1, applied to tent index 3.
/// </summary>
public class AniScriptTent4 : MonoBehaviour
{
    SpriteRenderer sr;
    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.tentHP[3] >= GameStatus.tentMinHP)
        {
            bool willWarn = false;
            for (int i = 1; i <= GameStatus.humanCount; i++)
            {
                if (Vector2.Distance(GameStatus.player[i - 1].position, GameStatus.tentPosition[3]) < Mathf.Max(0.64f, 0.64f * Mathf.Sqrt(GameStatus.tentHP[3] / 96f)))
                {
                    willWarn = true;
                    break;
                }
            }
            if (willWarn)
            {
                sr.color = new Color(0.7f + 0.3f * Mathf.Cos(Time.time * 8), 0.7f + 0.3f * Mathf.Cos(Time.time * 8), 1f);
            }
            else
            {
                sr.color = new Color(1,1,1);
            }
        }
    }
}
/// <summary>
/// Sets the bar's x scale to −hp/hpmax for player[2]; the negative sign mirrors the bar, so 30 of
/// 120 gives −0.25. Any exception is swallowed and leaves the scale as it was.
/// </summary>
public class HpBarCat1 : MonoBehaviour
{
    RectTransform rt;

    // Use this for initialization
    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        try
        {
            if (GameStatus.player[2].hpmax > 0)
            {
                // Multiplying by 1f forces float division; with plain int division every partial
                // value would round to 0.
                rt.localScale = new Vector3(-GameStatus.player[2].hp * 1f / GameStatus.player[2].hpmax, 1, 1);
            }
            else
            {
                rt.localScale = new Vector3(0, 1, 1);
            }
        }
        catch
        {
            
        }
    }
}
/// <summary>
/// Same as HpBarCat1, for player[3].
/// </summary>
public class HpBarCat2 : MonoBehaviour
{
    RectTransform rt;

    // Use this for initialization
    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        try
        {
            if (GameStatus.player[3].hpmax > 0)
            {
                rt.localScale = new Vector3(-GameStatus.player[3].hp * 1f / GameStatus.player[3].hpmax, 1, 1);

            }
            else
            {
                rt.localScale = new Vector3(0, 1, 1);
            }
        }
        catch
        {
            
        }
    }
}
/// <summary>
/// Positive x scale of hp/hpmax for player[0], so 90 of 120 gives 0.75; an hpmax of 0 or less shows
/// an empty bar.
/// </summary>
public class HpBarCoffee1 : MonoBehaviour
{
    RectTransform rt;

    // Use this for initialization
    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        try
        {
            if (GameStatus.player[0].hpmax > 0)
            {
                rt.localScale = new Vector3(GameStatus.player[0].hp * 1f / GameStatus.player[0].hpmax, 1, 1);
            }
            else
            {
                rt.localScale = new Vector3(0, 1, 1);
            }
        }
        catch
        {
            
        }

    }
}
/// <summary>
/// Same as HpBarCoffee1, for player[1].
/// </summary>
public class HpBarCoffee2 : MonoBehaviour
{
    RectTransform rt;

    // Use this for initialization
    void Start()
    {
        rt = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        try
        {
            if (GameStatus.player[1].hpmax > 0)
            {
                rt.localScale = new Vector3(GameStatus.player[1].hp * 1f / GameStatus.player[1].hpmax, 1f, 1f);
            }
            else
            {
                rt.localScale = new Vector3(0, 1, 1);
            }
        }
        catch
        {
            
        }

    }
}
/// <summary>
/// A wood pickup in the scene; every piece starts with 20 hp.
/// </summary>
public class Wood
{
    public Vector2 position;
    public int hp;

    public Wood(Vector2 position1)
    {
        position = position1;
        hp = 20;
    }
}
/// <summary>
/// PlayerInfo picks its damage, heal and interaction rules by this value.
/// </summary>
public enum HeroJob
{
    human, ghost
}
/// <summary>
/// The sound components switch on title, lanPrepare and difficultyChoose (menu music) and on
/// localFight and lanFight (fight audio).
/// </summary>
public enum SceneState
{
    title,
    localFight,
    lanPrepare,
    lanWaiting,
    lanFight,
    setting,
    gameover,
    netLost,
    netGameComplete,
    lanGameRoom,
    difficultyChoose,
    netGameCompleteServerWait
}
public class SoundOfCampFire : MonoBehaviour
{
    private AudioSource au1;

    void Start()
    {
        au1 = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (GameStatus.currentSceneState == SceneState.localFight || GameStatus.currentSceneState == SceneState.lanFight)
        {

           // Volume falls off with player[0]'s distance from the origin as (3 − d) × 0.5, clamped
           // to 0..1: d = 1 gives 1, d = 2 gives 0.5, and d ≥ 3 is silent.
           au1.volume = Mathf.Max(0, Mathf.Min(1, (3f - Mathf.Sqrt(GameStatus.player[0].position.x * GameStatus.player[0].position.x + GameStatus.player[0].position.y * GameStatus.player[0].position.y)) * 0.5f));

        }
        else
        {
            au1.volume = 0;
        }
    }
}
/// <summary>
/// Full volume in either fight state and silent otherwise; only the volume changes and playback is
/// never stopped.
/// </summary>
public class SoundOfFightBGM : MonoBehaviour
{
    private AudioSource au1;

    void Start()
    {
        au1 = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (GameStatus.currentSceneState == SceneState.localFight || GameStatus.currentSceneState == SceneState.lanFight)
        {
            au1.volume = 1f;
        }
        else
        {
            au1.volume = 0;
        }
    }
}
public class SoundOfHumanFoot : MonoBehaviour
{
    private AudioSource au1;

    void Start()
    {
        au1 = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (GameStatus.currentSceneState == SceneState.localFight || GameStatus.currentSceneState == SceneState.lanFight)
        {
            // Follows GameStatus.humanIsMoving each frame, so steps play only while that flag is
            // true.
            if (GameStatus.humanIsMoving)
            {
                au1.volume = 1f;
            }
            else
            {
                au1.volume = 0;
            }
        }
        else
        {
            au1.volume = 0;
        }
    }
}
public class SoundOfHumanInDark : MonoBehaviour
{
    private AudioSource au1;

    void Start()
    {
        au1 = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (GameStatus.currentSceneState == SceneState.localFight || GameStatus.currentSceneState == SceneState.lanFight)
        {
            // The light radius is measured from the origin rather than campPosition, using the
            // same campHP × 0.01 scale: campHP 200 puts the edge at 2 units.
            if (Mathf.Sqrt(GameStatus.player[0].position.x * GameStatus.player[0].position.x + GameStatus.player[0].position.y * GameStatus.player[0].position.y) > GameStatus.campHP * 0.01f)
            {
                au1.volume = 1f;
            }
            else
            {
                au1.volume = 0;
            }
        }
        else
        {
            au1.volume = 0;
        }
    }
}
public class SoundOfMenuBGM : MonoBehaviour
{
    private AudioSource au1;

    void Start()
    {
        au1 = GetComponent<AudioSource>();
    }

    void Update()
    {
        // Menu music plays in title, lanPrepare and difficultyChoose; every other state,
        // lanWaiting and lanGameRoom included, mutes it.
        if (GameStatus.currentSceneState == SceneState.title || GameStatus.currentSceneState == SceneState.lanPrepare || GameStatus.currentSceneState == SceneState.difficultyChoose)
        {
            au1.volume = 1f;
        }
        else
        {
            au1.volume = 0;
        }
    }
}
