/*
 * Draws the immediate-mode Unity GUI overlay from the static state in GameStatus and
 * GameActionStatus, keeping only styles, textures and an FPS counter of its own. Start builds the
 * text styles and two 1x1 tint textures, and Update counts frames per second. OnGUI branches on
 * GameStatus.currentSceneState to draw the credits, the in-fight health rows and head labels, or
 * the winner screen, then always draws the FPS label and the scrolling text bullets. World
 * positions become screen pixels as x*100+640 and -y*100+360, a 1280x720 layout with the world
 * origin at its center.
 */
using UnityEngine;

public class GameGUI : MonoBehaviour {
	public Texture2D treeIcon;
	public Texture2D humanWin;
	public Texture2D ghostWin;

	public Texture2D joystickCircle;

	public Texture2D progressBarFrame;
	Texture2D blackBack;
	Texture2D progressBarFront;

	GUIStyle fontstyleSystem = new GUIStyle ();
	GUIStyle fontHugeTitleWhite = new GUIStyle ();
	GUIStyle fontTitleWhite = new GUIStyle ();
	
	GUIStyle font1 = new GUIStyle ();

	GUIStyle font3 = new GUIStyle ();
	GUIStyle font3white = new GUIStyle ();
	GUIStyle font3black = new GUIStyle ();
	
	/// <summary>
	/// CD sums the seconds since the last FPS sample, fps holds the last count shown, and
	/// previousFrames is Time.frameCount at that sample.
	/// </summary>
	float CD = 0f;
	int fps = 0;
	int previousFrames=0;
	
	/// <summary>
	/// initFont has to run before the first OnGUI, because the styles are created empty and only
	/// get their color and size there. Each texture is a single pixel that GUI.DrawTexture
	/// stretches to any rect, which gives a flat translucent color.
	/// </summary>
	void Start(){
		initFont ();

		//背景黑幕
		blackBack = new Texture2D(1,1);
		blackBack.SetPixel(0,0,new Color(0f,0f,0f,0.5f));
		blackBack.Apply();
		
		//生命条
		progressBarFront = new Texture2D(1,1);
		progressBarFront.SetPixel(0,0,new Color(0.5f,1f,0.5f,0.8f));
		progressBarFront.Apply();
	}
	
	void initFont(){
		fontstyleSystem.normal.background = null;
		fontstyleSystem.normal.textColor = new Color (0.3f, 0.1f, 0.1f, 0.8f);
		fontstyleSystem.fontSize = 23;
		
		font1.normal.background = null;
		font1.normal.textColor = new Color (0.2f, 0.2f, 0.2f, 0.8f);
		font1.fontSize = 36;
		
		font3.normal.background = null;
		font3.normal.textColor = new Color (0.2f, 0.2f, 0.2f, 0.8f);
		font3.fontSize = 22;
		
		font3white.normal.background = null;
		font3white.normal.textColor = new Color (0.9f, 0.9f, 0.9f, 0.8f);
		font3white.fontSize = 22;
		
		font3black.normal.background = null;
		font3black.normal.textColor = new Color (0.1f, 0.1f, 0.1f, 0.8f);
		font3black.fontSize = 26;
		
		fontTitleWhite.normal.background = null;
		fontTitleWhite.normal.textColor = new Color (0.9f, 0.9f, 0.9f, 0.8f);
		fontTitleWhite.fontSize = 48;
		
		fontHugeTitleWhite.normal.background = null;
		fontHugeTitleWhite.normal.textColor = new Color (0.9f, 0.9f, 0.9f, 0.8f);
		fontHugeTitleWhite.fontSize = 96;
	}
	
	void Update (){
		CD += Time.deltaTime;
		// Subtracting 1 instead of zeroing keeps the overshoot, so the sampling does not drift:
		// with CD at 1.02 the next window starts at 0.02.
		if (CD >= 1) {
			fps = Time.frameCount - previousFrames;
			previousFrames = Time.frameCount;
			CD--;
		}
	}
	
	void OnGUI()

	{
		// The title and difficulty screens both show the credits, and both fight modes share one
		// overlay. The two end states differ only in the label text and its x offset. winner 1
		// shows the human art, and any other value shows the ghost art.
		switch (GameStatus.currentSceneState) {
			case SceneState.title:
				displayAuthorInfo();
				break;
			case SceneState.difficultyChoose:
				displayAuthorInfo();
				break;
			case SceneState.localFight:
				displayHumanAndGhostGUI ();
				break;
		case SceneState.lanFight:
			displayHumanAndGhostGUI ();
			break;
		case SceneState.gameover:
			if(GameStatus.winner==1){
				GUI.DrawTexture(new Rect(96f,96f,1088f,362f),humanWin);
				GUI.Label(new Rect(520f,430f,0f,0f),"玩 家 获 胜", fontTitleWhite);
			}else{
				GUI.DrawTexture(new Rect(96f,96f,1088f,362f),ghostWin);
				GUI.Label(new Rect(520f,430f,0f,0f),"电 脑 获 胜", fontTitleWhite);
			}
				break;
		case SceneState.netGameComplete:
			if(GameStatus.winner==1){
				GUI.DrawTexture(new Rect(96f,96f,1088f,362f),humanWin);
				GUI.Label(new Rect(460f,430f,0f,0f),"客户端玩家获胜", fontTitleWhite);
			}else{
				GUI.DrawTexture(new Rect(96f,96f,1088f,362f),ghostWin);
				GUI.Label(new Rect(460f,430f,0f,0f),"服务器玩家获胜", fontTitleWhite);
			}
			
			break;
			default:
				break;
		}
		// This is drawn after the switch in every scene state, so the FPS label and the bullets
		// appear on all screens.
		GUI.Label(new Rect(0f, 0f, 80f, 20f), "FPS=" + fps, fontstyleSystem);

		displayTextBullet ();
	}
	
	public void displayHumanAndGhostGUI(){
		// With one human only player[0] is listed, under a label with no name. The ghosts are
		// always players 2 and 3.
		if (GameStatus.humanCount == 2){
			// Mathf.Max clamps hp so that overkill damage never shows a negative number.
			GUI.Label(new Rect(270f, 15f, 0f, 0f), "咖咖1号 血量："+Mathf.Max(0,GameStatus.player[0].hp)+"/"+GameStatus.player[0].hpmax, font3);
			GUI.Label(new Rect(270f, 50f, 0f, 0f), "咖咖2号 血量："+Mathf.Max(0,GameStatus.player[1].hp)+"/"+GameStatus.player[1].hpmax, font3);
		}else{
			GUI.Label(new Rect(270f, 15f, 0f, 0f), "         血量："+Mathf.Max(0,GameStatus.player[0].hp)+"/"+GameStatus.player[0].hpmax, font3);
		}
		GUI.Label(new Rect(760f, 15f, 0f, 0f), "抓抓1号 血量："+Mathf.Max(0,GameStatus.player[2].hp)+"/"+GameStatus.player[2].hpmax, font3);
		GUI.Label(new Rect(760f, 50f, 0f, 0f), "抓抓2号 血量："+Mathf.Max(0,GameStatus.player[3].hp)+"/"+GameStatus.player[3].hpmax, font3);
		
		// While the quit dialog is open, only the hp rows stay; the banner, head labels and
		// joystick are hidden.
		if(!GameStatus.isSureToQuitDialogOn){

			//display camp state
			if(GameStatus.campHP < GameStatus.campMinHp){
				// This shows once campHP drops below campMinHp (32), the same condition under
				// which checkIsGameover gives the ghosts the win.
				GUI.Label(new Rect(410f, 200f, 0f, 0f), "篝 火 灭 了", fontHugeTitleWhite);
			}
			
			//display human status on the top of his head.
			for(int i=0;i<=GameStatus.humanCount-1;i++){
				// Mapping example: a human at (1, 0.5) gets the icon at x 1*100+640-32 = 708 and y
				// -50+360-60 = 250. The wood count sits 44 px to the right of it and the name 30
				// px above.
				if(GameStatus.player[i].hp > 0){
					GUI.DrawTexture(new Rect( GameStatus.player[i].position.x * 100f + 640 -32, -GameStatus.player[i].position.y * 100f + 360 - 60, 32f, 32f), treeIcon);
					GUI.Label(new Rect(GameStatus.player[i].position.x * 100f + 640 + 12, -GameStatus.player[i].position.y * 100f + 360 - 60, 0, 0), "X "+GameStatus.player[i].woodCollectCount, font3);
					// Names are only drawn when there are two humans to tell apart.
					if(GameStatus.humanCount>1){
						GUI.Label(new Rect(GameStatus.player[i].position.x * 100f + 640 - 32, -GameStatus.player[i].position.y * 100f + 360 - 90, 0, 0), "咖咖"+(i+1)+"号", font3);
					}
				}else{
					GUI.Label(new Rect( GameStatus.player[i].position.x * 100f + 640 -40, -GameStatus.player[i].position.y * 100f + 360 - 60, 0f, 0f), "咖啡凉了", font3);
				}
			}

			//display ghost status on the top of his head.
			for(int i=2;i<=3;i++){
				// Ghost labels use i-1, so players at indices 2 and 3 show as numbers 1 and 2.
				if(GameStatus.player[i].hp > 0){
					// A LAN host always sees both ghosts. Otherwise a ghost shows only when it is
					// outside a tent and is either within campHP/100 world units of the origin
					// (campHP 128 gives 1.28) or within 0.64 of a living human. A dead ghost gets
					// its label in every case.
					if((GameStatus.currentSceneState == SceneState.lanFight && GameStatus.isHostPlayer) || ((Vector2.Distance(new Vector2(0f,0f),GameStatus.player[i].position)<GameStatus.campHP * 0.01f || GameStatus.positionIsNearHuman(GameStatus.player[i].position)) && GameStatus.player[i].isInTent() == 0)){
						GUI.DrawTexture(new Rect( GameStatus.player[i].position.x * 100f + 640 -32, -GameStatus.player[i].position.y * 100f + 360 - 60, 32f, 32f), treeIcon);
						GUI.Label(new Rect(GameStatus.player[i].position.x * 100f + 640 + 12, -GameStatus.player[i].position.y * 100f + 360 - 60, 0, 0), "X "+GameStatus.player[i].woodCollectCount, font3);
						GUI.Label(new Rect(GameStatus.player[i].position.x * 100f + 640 - 32, -GameStatus.player[i].position.y * 100f + 360 - 90, 0, 0), "抓抓"+(i-1)+"号", font3);
					}
				}else{
					GUI.Label(new Rect( GameStatus.player[i].position.x * 100f + 640 -40, -GameStatus.player[i].position.y * 100f + 360 - 60, 0f, 0f), "猫咪硬了", font3);
				}
			}

			// Unity reports OperatingSystemFamily.Other on platforms other than Windows, macOS and
			// Linux, so the touch joystick is only drawn there.
			if(SystemInfo.operatingSystemFamily==OperatingSystemFamily.Other){
				updateVirtualJoystick();
			}
		}


	}

	
	public void updateVirtualJoystick(){
		// For each human whose touch area is active, this draws a 256 px ring centered on the drop
		// point and a 128 px knob pushed 64 px along the angle, which is in degrees, with 3.1416
		// approximating pi. The y terms flip against a 720 px height, so an angle of 90 puts the
		// knob center 64 px above the drop point on screen.
		for (int i=1; i<=GameStatus.humanCount; i++) {
						if (GameActionStatus.playerAreaTouched [i - 1]) {
								GUI.DrawTexture (new Rect (GameActionStatus.dropPosition [i - 1].x - 128f, 720f - GameActionStatus.dropPosition [i - 1].y - 128f, 256f, 256f), joystickCircle);
								GUI.DrawTexture (new Rect (GameActionStatus.dropPosition [i - 1].x - 64 + 64f * Mathf.Cos (GameActionStatus.angle [i - 1] / 180f * 3.1416f), 720f - GameActionStatus.dropPosition [i - 1].y - 64f - 64f * Mathf.Sin (GameActionStatus.angle [i - 1] / 180f * 3.1416f), 128f, 128f), joystickCircle);
						}
				}
	}
	
	
	/// <summary>
	/// Credits footer for the menu screens, drawn in the white and black styles at fixed positions
	/// near the bottom.
	/// </summary>
	private void displayAuthorInfo(){
		GUI.Label (new Rect (20, 660, 0, 0), "制作团队：策划&程序：甲一；原画&UI：乙二\nUI&动画：丙三；音效：丁四。    ver 0.87", font3white);
		GUI.Label (new Rect (810, 680, 0, 0), "官方QQ群：示例玩家群（点击加群）", font3black);
	}

	/// <summary>
	/// Draws a frame and a fill above each tent that is still below tentMinHP. The fill is 88 px
	/// times tentHP/tentMinHP, so hp 24 of 48 gives 44 px, and it reaches full width just as
	/// getTentCount starts counting the tent.
	/// </summary>
	private void displayTentBuildBar(){
		//display tent build progressbar
		for(int i=1;i<=GameStatus.tentCount;i++){
			if(GameStatus.tentHP[i-1]<GameStatus.tentMinHP){
				GUI.DrawTexture( new Rect(GameStatus.tentPosition[i-1].x*100f+640-64+16,720-GameStatus.tentPosition[i-1].y*100-360-96,96f,18f), progressBarFrame);
				GUI.DrawTexture( new Rect(GameStatus.tentPosition[i-1].x*100f+640-64+16+4,720-GameStatus.tentPosition[i-1].y*100-360-96+4,Mathf.RoundToInt(88f*GameStatus.tentHP[i-1]/GameStatus.tentMinHP),10f), progressBarFront);
			}
		}
	}

	private void displayTextBullet(){
		if (GameStatus.textBulletList.Count > 0) {
						// All bullets share one style, whose color is recomputed from three
						// cosines of Time.time*32 with different phases, so they all flicker
						// through colors together.
						GameStatus.fontBullet.normal.textColor = new Color(0.2f+Mathf.Cos (UnityEngine.Time.time * 32f + 1.56f)*0.8f, 0.2f+Mathf.Cos (UnityEngine.Time.time * 32f + 2.34f)*0.8f, 0.2f+Mathf.Cos (UnityEngine.Time.time * 32f)*0.8f, 0.8f);
						// Walking from the end lets RemoveAt drop an entry without skipping the
						// next one.
						for(int i=GameStatus.textBulletList.Count;i>=1;i--){
								GUI.Label (GameStatus.textBulletList[i-1].position, GameStatus.textBulletList[i-1].text, GameStatus.fontBullet);

								// The bullet moves left at speed px per second. OnGUI can run more
								// than once per frame (for layout and for repaint), and each call
								// moves it again by speed*deltaTime.
								GameStatus.textBulletList[i-1].position.x -= (GameStatus.textBulletList[i-1].speed * UnityEngine.Time.deltaTime);
								// Removal assumes about 24 px per character, so a 10-character
								// bullet goes once x <= -240.
								if(GameStatus.textBulletList[i-1].position.x + GameStatus.textBulletList[i-1].text.Length * 24 <= 0){
										GameStatus.textBulletList.RemoveAt(i-1);
								}
						}
				}
	}

}
