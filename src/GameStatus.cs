/*
 * Keeps the whole match as static fields shared by every script, along with the rules that set it
 * up and read it. startLocalFight or startLanFight reset the fixed values through
 * initSceneUnrandomData (hp, tent and player positions, difficulty, the camp light texture) and
 * scatter wood through initSceneRandomData. During a fight, checkIsGameover writes a winner to
 * decidedWinner, and gameOverCountDown publishes it two seconds later by switching the scene
 * state. The query helpers count and locate living players and tents by 1-based ids.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A plain pair of integer coordinates.
/// </summary>
public struct Cord2 {
	public int x;
	public int y;

	public Cord2(int _x,int _y){
		x = _x;
		y = _y;
	}
}

public class GameStatus{
	public static int bundleVersion = 1;

	public static SceneState currentSceneState = SceneState.title; //当前场景状态


	public static bool isSureToQuitDialogOn = false;


	//initialized data
	public static PlayerInfo[] player = new PlayerInfo[4];
	/// <summary>
	/// After initSceneUnrandomData, humanCount is 1 or 2, and difficulty comes from the same mode
	/// number.
	/// </summary>
	public static int humanCount = 0;
	public static int difficulty = 0;// 1:ez 2:normal 3:hard

	/// <summary>
	/// A tent counts as standing from tentMinHP up. Below campMinHp the camp is out and the humans
	/// lose.
	/// </summary>
	public const int tentMinHP = 48;
	public const int tentMaxHp = 256;
	public const int campMinHp = 32;
	public const int campMaxHp = 735;

	/// <summary>
	/// campHP also serves as the lit radius in screen pixels in resetLightTex, and divided by 100
	/// as a world-unit radius for ghost visibility in GameGUI.
	/// </summary>
	public static int campHP = 0;
	public static int[] tentHP = new int[4];

	public static float CD_CampDrop = 0f;

	public static Vector2 campPosition = new Vector2 (0f,0f);

	public const int lightRadiusDelta = 3;

	public const int maxWoodCount = 30;

	public static int initWoodCount = 20;

	public static List<Wood> sceneWoodList = new List<Wood> ();

	/// <summary>
	/// The alpha of the blue tint painted over unlit texels.
	/// </summary>
	public static float currentAlphaScale = 0.5f;

	/// <summary>
	/// This must be assigned before any scene init, because resetLightTex and refreshCampLightTex
	/// write into it.
	/// </summary>
	public static Texture2D lightTex;

	public static float temp1;

	/// <summary>
	/// 0 while undecided, 1 for the human side and 2 for the ghosts. During the two-second delay
	/// the result waits in decidedWinner.
	/// </summary>
	public static int winner = 0;

	public static bool isHardcoreMode = false;

	//Unrandom data
	public static Vector2[] tentPosition = new Vector2[4];
	public static int tentCount = 4;

	//parameter data
	public static float currentGameTime = 0f;

	public static float winResultCD = 0f;

	public static int decidedWinner = 0;

	public static bool isLanGame = false;

	public static bool isHostPlayer = false;

	public static bool isGuestPlayer = false;

	public static bool woodListHasChanged = false;

	public static int currentClientVersion = 0;

	public static int currentServerVersion = 0;

	public static bool humanIsMoving = false;

	//sound parameter,all for gameMap). if true,play sound at current audio source.
	public const int soundCount = 17;
	/// <summary>
	/// One flag per sound id, at index soundId-1.
	/// </summary>
	static public bool[] isSoundStart = new bool[soundCount];

	/// <summary>
	/// getBulletTextRect resets currentTextBulletUid to 1 whenever the list is empty.
	/// </summary>
	public static List<TextBullet> textBulletList = new List<TextBullet> ();
	public static int currentTextBulletUid = 0;
	public static int textBulletSize = 36;

	public static GUIStyle fontBullet = new GUIStyle ();


	public GameStatus(){
		
	}
	
	/// <summary>
	/// Fills all four slots with zeroed human entries, so reads of player[i] find an object before
	/// a match is set up.
	/// </summary>
	public static void initArray(){
		for (int i=1; i<=4; i++) 
						player [i-1] = new PlayerInfo (i, 0, 0f, Vector2.zero, Vector2.zero, HeroJob.human);

	}
	
	public static void playSound(int soundId){
		// Ids outside 1..soundCount are ignored.
		if (soundId >= 1 && soundId <= soundCount) {
						isSoundStart [soundId - 1] = true;
				}
	}

	/// <summary>
	/// Sets the bullet style to textBulletSize; GameGUI recolors it every frame.
	/// </summary>
	public static void initFont(){
		fontBullet.normal.background = null;
		fontBullet.normal.textColor = new Color (0.3f, 0.1f, 0.1f, 0.8f);
		fontBullet.fontSize = textBulletSize;
	}

	/// <summary>
	/// Places a new bullet off the right edge at x = 1280 + 40 per queued bullet + 800 for each
	/// full 20, so with 25 queued x = 1280+1000+800 = 3080. Its row is the last bullet's uid mod
	/// 20, times 36 px. An empty list resets the uid counter and uses row 0.
	/// </summary>
	public static Rect getBulletTextRect(int strlength){
		if (textBulletList.Count == 0) {
						currentTextBulletUid = 1;
						return new Rect (1280 + 40 * textBulletList.Count + Mathf.FloorToInt (textBulletList.Count / 20) * 800, 0, strlength * textBulletSize, textBulletSize);
				}
		return new Rect (1280 + 40 * textBulletList.Count + Mathf.FloorToInt (textBulletList.Count / 20) * 800, textBulletSize * (textBulletList [textBulletList.Count - 1].uid % 20), strlength * textBulletSize, textBulletSize);
	}

	/// <summary>
	/// mode packs both the player count and the difficulty; initSceneUnrandomData decodes it.
	/// </summary>
	public static void startLocalFight(int mode){
		initSceneUnrandomData (mode);
		initSceneRandomData ();

		isLanGame = false;
		currentSceneState = SceneState.localFight;
	}

	public static void startLanFight(){
		// Mode 5 gives two humans at difficulty 2. Only the guest generates wood here, and
		// currentSceneState is not changed.
		initSceneUnrandomData (5);
		if (isGuestPlayer) {
						initSceneRandomData ();
				}

		isLanGame = true;
		woodListHasChanged = false;
	}

	/// <summary>
	/// Decodes mode 1..6 as humanCount = ceil(mode/3) and difficulty = (mode-1)%3+1, so mode 4
	/// gives two humans on difficulty 1. A lone human gets 200 hp, and the second slot gets 0 hp,
	/// so checks that need both humans dead reduce to player[0]. Ghost hp is 70, 100, or 130 for
	/// any other difficulty.
	/// </summary>
	public static void initSceneUnrandomData(int mode = 1){//设置场景状态
		int ghostHp = 0;
		currentGameTime = 0f;
		winResultCD = 0f;
		decidedWinner = 0;
		humanCount = Mathf.CeilToInt (mode/3f);
		difficulty = (mode - 1) % 3 + 1;
		if (humanCount == 1)
						StageInfo.humanHurtTent = 20;
				else
			StageInfo.humanHurtTent = 10;//if twins,can attack tent much slower

		// Every match starts with the camp at 128 and each tent at 96, above tentMinHP.
		campHP = 128;
		for (int i = 1; i <= tentCount; i++) {
			tentHP[i-1] = 96;
		}
		
		//set positions;
		tentPosition [0] = new Vector2 (-3f, 1.5f);
		tentPosition [1] = new Vector2 (-3f, -1.5f);
		tentPosition [2] = new Vector2 (3f, 1.5f);
		tentPosition [3] = new Vector2 (3f, -1.5f);
		CD_CampDrop = 0f;
		winner = 0;//reset winner to zero.

		//set human and tent corrd.
		if (humanCount == 2) {
			player [0] = new PlayerInfo (1, 100, StageInfo.roleSpeed, new Vector2 (-0.72f, 0f), new Vector2 (64f, 64f), HeroJob.human);
			player [1] = new PlayerInfo (2, 100, StageInfo.roleSpeed, new Vector2 (0.72f, 0f), new Vector2 (64f, 64f), HeroJob.human);
		}else{
			player [0] = new PlayerInfo (1, 200, StageInfo.roleSpeed, new Vector2 (-0.72f, 0f), new Vector2 (64f, 64f), HeroJob.human);
			player [1] = new PlayerInfo (2, 0, StageInfo.roleSpeed, new Vector2 (-0.72f, 0f), new Vector2 (64f, 64f), HeroJob.human);
		}

		if (difficulty == 1)
						ghostHp = 70;
				else if (difficulty == 2)
						ghostHp = 100;
				else
						ghostHp = 130;
		player [2] = new PlayerInfo (3, ghostHp, StageInfo.roleSpeed, new Vector2 (-5f, 0f), new Vector2 (64f, 64f), HeroJob.ghost);
		player [3] = new PlayerInfo (4, ghostHp, StageInfo.roleSpeed, new Vector2 (5f, 0f), new Vector2 (64f, 64f), HeroJob.ghost);

		// Repaints the whole light texture for campHP 128.
		resetLightTex ();
		isHardcoreMode = true;
	}
	
	public static void initSceneRandomData(){//随机设置场景状态
		sceneWoodList.Clear ();
		// The wood count is capped at maxWoodCount.
		for (int i=1; i<=Mathf.Min(maxWoodCount,initWoodCount); i++) {
			addWoodInScene();
		}
	}
	
	/// <summary>
	/// The human-side loss is tested first, so if both sides fall in the same frame the ghosts win.
	/// A local fight sets only decidedWinner, a LAN host also sets winner at once, and a LAN guest
	/// sets neither here.
	/// </summary>
	public static void checkIsGameover(){//判断是否以决出胜负，并相应地设置条件
		if ((player[0].hp<=0 && player[1].hp<=0) || campHP < campMinHp){
			if(currentSceneState == SceneState.localFight){
			decidedWinner = 2;
			}
			else if(currentSceneState == SceneState.lanFight && isHostPlayer){
				winner =2;
				decidedWinner = 2;
			}
		}else if (player[2].hp<=0 && player[3].hp<=0) {
			if(currentSceneState == SceneState.localFight){
				decidedWinner = 1;
			}
			else if(currentSceneState == SceneState.lanFight && isHostPlayer){
				winner =1;
				decidedWinner = 1;
			}
		}
	}
	
	/// <summary>
	/// Needs one call per frame. After more than 2 s of summed deltaTime it copies decidedWinner to
	/// winner, flags sound 16 plus 15 or 11, and moves a local fight to gameover and a LAN fight to
	/// netGameComplete.
	/// </summary>
	public static void gameOverCountDown(){//判断胜负宣布以后的倒计时，并设置相应场景状态
		if (decidedWinner > 0) {
			winResultCD += Time.deltaTime;
			if(winResultCD > 2f){
				winResultCD=0f;
				winner = decidedWinner;
				playSound(16);
				if (decidedWinner==1)
					playSound(15);
				else
					playSound(11);


				if (currentSceneState==SceneState.localFight)
					currentSceneState = SceneState.gameover;
				else if (currentSceneState==SceneState.lanFight)
						currentSceneState = SceneState.netGameComplete;
			}
		}
		
	}
	
	
	public static void addWoodInScene(){
		float xValue = UnityEngine.Random.Range(-6f,6f);
		float yValue = UnityEngine.Random.Range(-3.2f, 2.6f);
		// Redraws until the point lies outside the 2x2 square around the camp and outside every
		// tent radius.
		while((xValue>-1f && xValue<1f && yValue>-1f && yValue<1f) || positionIsInTent(new Vector2(xValue,yValue))){
			xValue = UnityEngine.Random.Range(-6f,6f);
			yValue = UnityEngine.Random.Range(-3.2f, 2.6f);
		}
		sceneWoodList.Add (new Wood (new Vector2(xValue,yValue)));
	}
	
	public static bool positionIsNearHuman(Vector2 pos){
		for (int i = 1; i <= 2; i++) {
			// Only living humans within 0.64 world units count.
			if (player[i-1].hp > 0 && Vector2.Distance(pos,player[i-1].position)<0.64f){
				return true;
			}
		}
		return false;
	}

	public static int positionIsNearGhost(Vector2 pos){
		int count = 0;
		for (int i = 3; i <= 4; i++) {
			// Counts living ghosts outside tents within 0.64 units, giving 0 to 2.
			if (player[i-1].hp > 0 && player[i-1].isInTent()==0 && Vector2.Distance(pos,player[i-1].position)<0.64f){
				count++;
			}
		}
		return count;
	}
	
	public static bool positionIsInTent(Vector2 pos){
		for (int i = 1; i <= tentCount; i++) {
			// A tent occupies a circle of radius tentHP*0.009 units while its hp is above 1, so hp
			// 96 gives 0.864.
			if(tentHP[i-1]>1 && Mathf.Sqrt((pos.x-tentPosition[i-1].x)*(pos.x-tentPosition[i-1].x) + (pos.y-tentPosition[i-1].y)*(pos.y-tentPosition[i-1].y)) < tentHP[i-1]*9f/1000f){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Type 1 covers tents 1 and 2 (x -3) and type 2 covers tents 3 and 4 (x 3). Outside the two
	/// fight states the count is 0.
	/// </summary>
	public static int getTentCount(int type = 0){
		int count=0, indexMin = 0, indexMax = 0;
		if(type == 0){
			indexMin = 1;
			indexMax = 4;
		}
		else if(type == 1){
			indexMin = 1;
			indexMax = 2;
		}
		else if(type == 2){
			indexMin = 3;
			indexMax = 4;
		}
		if(currentSceneState == SceneState.localFight || currentSceneState == SceneState.lanFight){
			for (int i=indexMin; i<=indexMax; i++) {
				
				if(tentHP[i-1] >= tentMinHP)
					count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Type 0 counts living ghosts, type 1 only those with x &lt; 0, and any other type those with
	/// x &gt;= 0. getHumanCount applies the same split to players 0 and 1.
	/// </summary>
	public static int getGhostCount(int type = 0){
		int count=0;
		//order of usage[0,-1->+inf] [1,-inf->-0.0] [2,0.0->+inf]

		if (player [2].hp > 0) {
			if (type==0)
				count++;
			else if (type==1)
				{if (player[2].position.x<0f)
					count++;}
			else
				{if (player[2].position.x>=0f)
					count++;}
		}
		if (player [3].hp > 0) {
			if (type==0)
				count++;
			else if (type==1)
				{if (player[3].position.x<0f)
					count++;}
			else
				{if (player[3].position.x>=0f)
					count++;}
		}
		return count;
	}
	
	public static int getHumanCount(int type = 0){
		int count=0;
		//order of usage[0,-1->+inf] [1,-inf->-0.0] [2,0.0->+inf]
		
		if (player [0].hp > 0) {
			if (type==0)
				count++;
			else if (type==1)
				{if (player[0].position.x<0f)
					count++;}
			else
				{if (player[0].position.x>=0f)
					count++;}
		}
		if (player [1].hp > 0) {
			if (type==0)
				count++;
			else if (type==1)
				{if (player[1].position.x<0f)
					count++;}
			else
				{if (player[1].position.x>=0f)
					count++;}
		}
		return count;
	}
	
	public static int getClosestTentId(int playerIndex, int type = 0){//0 for all,1 for left,2 for right
		int id = 1,indexMin=0,indexMax=0;
		if(type==0){
			indexMin = 1;
			indexMax = 4;
		}
		else if(type==1){
			indexMin = 1;
			indexMax = 2;
		}else if(type==2){
			indexMin = 3;
			indexMax = 4;
		}
		// First pass picks the first live tent in range as the start point; if none has hp above 1
		// the result stays 1, even when 1 is outside the range.
		for (int i=indexMin; i<=indexMax; i++) {
			if(tentHP[i-1]>1){
				id = i;
				break;
			}
		}
		// The second pass keeps the nearer live tent, and ties keep the lower id.
		for (int i=id+1; i<=indexMax; i++) {
			if(tentHP[i-1]>1)
				if(Vector2.Distance(tentPosition[i-1],player[playerIndex].position) < Vector2.Distance(tentPosition[id-1],player[playerIndex].position))
					id = i;
		}
		return id;
	}

	/// <summary>
	/// Returns a 1-based human id, or 0 when none is alive on the requested side. With one match it
	/// returns 1 if player[0] fits, else 2. With two, the one nearer to player playerId wins, ties
	/// go to 1, and playerId is 1-based here.
	/// </summary>
	public static int getClosestHumanId(int playerId,int type = 0){//0 for all,1 for left,2 for right
		if (getHumanCount (type) == 0)
						return 0;
		else if (getHumanCount (type) == 1){
			if (type==0){
				if(player[0].hp>0)
					return 1;
				else
					return 2;
				}
			else if(type==1){
				if(player[0].hp>0 && player[0].position.x<0)
					return 1;
				else
					return 2;
				}
			else{
				if(player[0].hp>0 && player[0].position.x>=0)
						return 1;
				else
						return 2;
				}
				}
		else {
			if(Vector2.Distance(player[1].position,player[playerId-1].position) < Vector2.Distance(player[0].position,player[playerId-1].position))
				return 2;
			else
				return 1;
		}
	}
	
	public static List<int> getWoodPositionIntList(){
		List<int> woodPositionList = new List<int> ();
		for (int i = 1; i <= sceneWoodList.Count; i++) {
			// Packs each wood position into one int as rounded screen x times 10000 plus screen y,
			// so wood at (-1.5, 2) gives 490*10000 + 560 = 4900560.
			woodPositionList.Add(Mathf.RoundToInt(sceneWoodList[i-1].position.x*100f+640f)*10000 + Mathf.RoundToInt(sceneWoodList[i-1].position.y*100f+360f));
		}
		return woodPositionList;
	}
	
	/// <summary>
	/// Uses the same packing as getWoodPositionIntList, with each value in an e element inside
	/// wpxml.
	/// </summary>
	public static string getWoodPositionXmlStr(){
		string str = "<wpxml>";
		for (int i = 1; i <= sceneWoodList.Count; i++) {
			str = str + "<e>"+(Mathf.RoundToInt(sceneWoodList[i-1].position.x*100f+640f)*10000 + Mathf.RoundToInt(sceneWoodList[i-1].position.y*100f+360f))+"</e>";
		}
		str = str+"</wpxml>";
		return str;
	}
	
	/// <summary>
	/// Repaints only the bands between the old and the new hp, where band i is the coordinate list
	/// ShadePrecordBank.lists[i] and i is hp/4 clamped to 0..184. Raising hp from 100 to 120 clears
	/// bands 26 to 30. Lowering darkens bands from campHP/4+1 up to oldHp/4+3. With equal hp only
	/// Apply runs.
	/// </summary>
	public static void refreshCampLightTex(int oldHp){
		int listCount;
		if (oldHp < campHP) {
			for (int i = Mathf.Min(184,Mathf.Max(0,Mathf.RoundToInt (oldHp / 4) + 1)); i <= Mathf.Min (184,Mathf.Max (0,Mathf.RoundToInt (campHP / 4))); i++) {//where i = campHP/4  light the pixels
					listCount = ShadePrecordBank.lists [i].cord2s.Count;
					for (int j = 0; j < listCount; j++) {
							lightTex.SetPixel (ShadePrecordBank.lists [i].cord2s [j].x, ShadePrecordBank.lists [i].cord2s [j].y, new Color (0f, 0f, 0f, 0f));
					}
			}
		} else if (oldHp > campHP) {
			for (int i = Mathf.Min(184,Mathf.Max(0,Mathf.RoundToInt (campHP / 4) + 1)); i <= Mathf.Min(184,Mathf.Max(0,Mathf.RoundToInt (oldHp / 4) + 3)); i++) {//where i = campHP/4  dark the pixels
					listCount = ShadePrecordBank.lists [i].cord2s.Count;
					for (int j = 0; j < listCount; j++) {
							lightTex.SetPixel (ShadePrecordBank.lists [i].cord2s [j].x, ShadePrecordBank.lists [i].cord2s [j].y, new Color (0f, 0f, 0.3f, currentAlphaScale));
											}
					}
		}
		lightTex.Apply ();          //应用贴图的更改
	}

	/// <summary>
	/// Each of the 320x180 texels covers 4x4 screen pixels, and a texel is clear when its scaled
	/// position lies within campHP pixels of the camp's screen point. With campHP 128 and the camp
	/// at the origin, texel (160,90) maps to (640,360) and is clear, while (200,90) maps to 800,
	/// 160 away, and is tinted.
	/// </summary>
	public static void resetLightTex(){
		for (int i = 0; i < 320; i++) {
			for (int j = 0; j < 180; j++) {
				if (Mathf.Sqrt ((i * 4 - (640f + campPosition.x * 100f)) * (i * 4 - (640f + campPosition.x * 100f)) + 
				                (j * 4 - (360f + campPosition.y * 100f)) * (j * 4 - (360f + campPosition.y * 100f))) < campHP) {
						lightTex.SetPixel (i, j, new Color (0f, 0f, 0f, 0f));
				} else {
						lightTex.SetPixel (i, j, new Color (0f, 0f, 0.3f, currentAlphaScale));
				}
			}
		}

		lightTex.Apply ();          //应用贴图的更改
	}
}
