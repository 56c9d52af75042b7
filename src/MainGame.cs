/*
 * Runs the game loop for one scene: each frame it advances the game logic for the current scene
 * state, then places the sprites and repaints a light overlay from the shared static GameStatus
 * data. Start fills the GameStatus tables and creates the light texture and the pool of wood
 * objects before ShadePrecordBank loads its ring lists, and Update reads all of them. Update runs
 * the logic step first and then the display step. A failure in the display step is caught and
 * shown as an on-screen text bullet.
 */
using UnityEngine;
using System.IO;
using UnityEngine.Networking;

public class MainGame : MonoBehaviour {
	public GameObject fightBack;
	public GameObject woodPrefab,campFire;
	public Texture2D superLightTex;
	GameObject lightSprite;
	SpriteRenderer lightSpriteRenderer;
	public GameObject[] player=new GameObject[4];
	public GameObject[] tent=new GameObject[4];
	/// <summary>
	/// A fixed pool with one object per possible wood item; the display step shows the first
	/// sceneWoodList.Count of them and parks the rest.
	/// </summary>
	GameObject[] woodArray=new GameObject[GameStatus.maxWoodCount];
	/// <summary>
	/// Set only after initDisplay fills woodArray; the display step checks it before touching the
	/// pool.
	/// </summary>
	bool hasInstantiatePrefab;
	int radiusCampDelta,changePointCount;
	void Start () {
		Screen.SetResolution (1280,720, true);
		GameStatus.initFont ();
		GameStatus.initArray ();
		initTexSprite ();
		initDisplay ();
		// ShadePrecordBank.initLists runs after initTexSprite. If it fails, only a console message
		// is printed, and updateLightTex will then fail inside Update's catch.
		try{
			ShadePrecordBank.initLists ();
		}catch{
			print("wrong");
		}
	}
	void Update () {
		logicUpdate ();
		try{
			displayUpdate();
		}catch{
			GameStatus.textBulletList.Add(new TextBullet("display update error", GameStatus.getBulletTextRect(7),Color.black,80));
		}
	}
	void logicUpdate(){
		switch (GameStatus.currentSceneState) {
		case SceneState.title:
			if (Input.GetMouseButtonUp (0) == true) {
				// Only a left-button release whose screen position is at x >= 810 and y <= 50
				// opens the link.
				if (Input.mousePosition.x >= 810) {
					if (Input.mousePosition.y <= 50.0f) {
						Application.OpenURL ("https://community.example/join");
					}
				}
			}
			break;
		case SceneState.localFight:
			if (GameStatus.isSureToQuitDialogOn == false) {
				try{
					GameStatus.currentGameTime += Time.deltaTime;
					GameStatus.gameOverCountDown ();
				}catch{
					GameStatus.textBulletList.Add(new TextBullet("logic update error", GameStatus.getBulletTextRect(7),Color.black,80));
				}

				GameActionStatus.checkPlayerControl ();
				GameActionStatus.AIUpdate ();
				GameActionStatus.updateMovement ();
				// Players and the camp decay only advance while winResultCD is below 1/16.
				if (GameStatus.winResultCD < 1f / 16f) {
					GameStatus.player[0].update ();
					GameStatus.player[1].update ();
					GameStatus.player[2].update ();
					GameStatus.player[3].update ();
					campHpDropUpdate ();
				}
			}
			break;
		case SceneState.lanPrepare:
			break;
		case SceneState.lanWaiting:
			break;
		// Same sequence as localFight, without the AI step and without catching errors from the
		// timer calls.
		case SceneState.lanFight:
			if (GameStatus.isSureToQuitDialogOn == false) {
				GameStatus.currentGameTime += Time.deltaTime;
				GameStatus.gameOverCountDown ();
				GameActionStatus.checkPlayerControl ();
				GameActionStatus.updateMovement ();
				if (GameStatus.winResultCD < 1f / 16f) {
					GameStatus.player[0].update ();
					GameStatus.player[1].update ();
					GameStatus.player[2].update ();
					GameStatus.player[3].update ();
					campHpDropUpdate ();
				}
			}
			break;
		case SceneState.gameover:
			break;
		default:
			break;
		}
		// Checked after the switch, so Escape quits from every scene state.
		if (Input.GetKeyUp(KeyCode.Escape))
			Application.Quit ();
	}
	void outputMousePosition(){
		if (Input.GetMouseButtonUp (0) == true) {
			print ("mousePosition = (" + Input.mousePosition.x + "," + Input.mousePosition.y + ")");
		}
	}
	void campHpDropUpdate(){
		GameStatus.CD_CampDrop += Time.deltaTime;
		if (GameStatus.CD_CampDrop > StageInfo.campNatureDropCD) {
			// Subtracting the period instead of resetting to zero carries leftover time into the
			// next tick.
			GameStatus.CD_CampDrop -= StageInfo.campNatureDropCD;
			int campHpBeforeDrop = GameStatus.campHP;
			// With campHP 1000 and a drop percentage of 0.9, the result would be 900. Any value
			// under campMinHp is forced to 0 before the game-over check.
			GameStatus.campHP=Mathf.RoundToInt (GameStatus.campHP * StageInfo.campNatureDropPct);
			if (GameStatus.campHP < GameStatus.campMinHp)
				GameStatus.campHP = 0;
			GameStatus.checkIsGameover ();
			// Receives the pre-drop HP so the light texture can be refreshed relative to the old
			// value.
			GameStatus.refreshCampLightTex (campHpBeforeDrop);
		}
	}
	void displayUpdate(){
		displayUpdateInFight ();
		updateLightTex ();
		lightUpdate ();
	}
	void lightUpdate(){
		// The light overlay stays in place during gameover as well as both fight states. In every
		// other state it is moved to x = 100.
		if (GameStatus.currentSceneState == SceneState.gameover
			|| GameStatus.currentSceneState == SceneState.localFight
			|| GameStatus.currentSceneState == SceneState.lanFight)
			lightSprite.transform.localPosition = new Vector3 (0, 0, -0.1f);
		else
			lightSprite.transform.localPosition = new Vector3 (100, 0, -0.1f);
	}
	void displayUpdateInFight(){
		int i;
		if (GameStatus.currentSceneState == SceneState.localFight
			|| GameStatus.currentSceneState == SceneState.lanFight) {
			// Slots 0 and 1 are human players. A slot at or beyond humanCount is parked at (10,0),
			// the position this method uses for every object it hides.
			for (i = 0; i <= 1; i++) {
				if (i <= GameStatus.humanCount - 1) {
					player[i].transform.localPosition = new Vector3 (GameStatus.player [i].position.x, GameStatus.player [i].position.y);
				} else {
					player[i].transform.localPosition = new Vector3 (10f, 0);
				}
			}
			for (i = 2; i <= 3; i++) {
				// Slots 2 and 3 are always drawn on the LAN host and once dead. Otherwise they
				// appear only inside the camp light radius (campHP * 0.01, so 500 HP gives 5) or
				// near a human, and never while inside a tent.
				if ((GameStatus.currentSceneState == SceneState.lanFight &&
					GameStatus.isHostPlayer == true) ||
						GameStatus.player [i].hp <= 0) {
					player[i].transform.localPosition = new Vector3 (GameStatus.player [i].position.x, GameStatus.player [i].position.y);
				} else {
					if ((Vector2.Distance (GameStatus.campPosition, GameStatus.player [i].position) < (GameStatus.campHP * 0.01f)) || GameStatus.positionIsNearHuman(GameStatus.player [i].position) == true) {
						if (GameStatus.player [i].isInTent () > 0)
							player[i].transform.localPosition = new Vector3 (10f, 0);
						else
							player[i].transform.localPosition = new Vector3 (GameStatus.player [i].position.x, GameStatus.player [i].position.y);
					} else {
						player[i].transform.localPosition = new Vector3 (10f, 0);
					}
				}
			}
			if (hasInstantiatePrefab == true) {
				for (i = 1; i <= GameStatus.sceneWoodList.Count; i++) {
					woodArray[i-1].transform.localPosition = new Vector3 (GameStatus.sceneWoodList[i-1].position.x, GameStatus.sceneWoodList[i-1].position.y);
				}
				for (i = GameStatus.sceneWoodList.Count + 1; i <= GameStatus.maxWoodCount; i++) {
					woodArray[i-1].transform.localPosition = new Vector3 (10f, 0);
				}
			}
			campFire.transform.localPosition = new Vector3 (0, 0);
			for (i = 1; i <= GameStatus.tentCount; i++) {
				if (GameStatus.tentHP [i - 1] >= GameStatus.tentMinHP) {
					tent[i-1].transform.localPosition = GameStatus.tentPosition [i - 1];
					// Tent size follows its HP; for example, HP 64 gives a scale of 0.5.
					tent[i-1].transform.localScale = new Vector3 (GameStatus.tentHP [i - 1] / 128.0f, GameStatus.tentHP [i - 1] / 128.0f, 1.0f);
				} else{
					tent[i-1].transform.localPosition = new Vector3 (10f, 0);
				}
			}
		} else {
			for (i = 1; i <= 4; i++) {
				player[i-1].transform.localPosition = new Vector3 (10f, 0);
			}
			if (hasInstantiatePrefab == true) {
				for (i = 1; i <= GameStatus.maxWoodCount; i++) {
					woodArray[i-1].transform.localPosition = new Vector3 (10f, 0);
				}
			}
			campFire.transform.localPosition = new Vector3 (10f, 0);
			for (i = 1; i <= GameStatus.tentCount; i++) {
					tent[i-1].transform.localPosition = new Vector3 (10f, 0);
			}
		}
	}
	void initDisplay(){
		int i;
		for (i = 1; i <= GameStatus.maxWoodCount; i++) {
			// Spawned at (100,100) under this object; the display step moves each one into place
			// or parks it.
			woodArray [i-1] = Instantiate (woodPrefab, new Vector3 (100f, 100f, 0f), Quaternion.Euler (0, 0, 0),this.transform);
			woodArray [i-1].transform.parent = this.transform;
		}
		hasInstantiatePrefab = true;
	}
	void initTexSprite(){
		// lightTex must exist before updateLightTex and the sprite below use it, so Start calls
		// this first.
		GameStatus.lightTex = new Texture2D (320, 180);
		lightSprite = new GameObject ("light");
		lightSprite.AddComponent<SpriteRenderer> ();
		lightSpriteRenderer = lightSprite.GetComponent<SpriteRenderer> ();
		lightSpriteRenderer.sprite=Sprite.Create (GameStatus.lightTex, new Rect (0, 0, GameStatus.lightTex.width, GameStatus.lightTex.height), new Vector2 (0.5f, 0.5f));
		lightSprite.transform.parent = this.transform;
		lightSprite.transform.localPosition = new Vector3 (0, 0, -0.1f);
		lightSprite.transform.localScale = new Vector3 (4f, 4f, 1);
		lightSpriteRenderer.sortingOrder = 2;
	}
	void updateLightTex(){
		if (GameStatus.currentSceneState == SceneState.localFight
			|| GameStatus.currentSceneState == SceneState.lanFight) {
			if (GameStatus.campHP == 0) {
				radiusCampDelta = -1;
			} else {
				// Oscillates between 0 and lightRadiusDelta. For example, with lightRadiusDelta 4
				// and a sine of 0, round(1 * 4 * 0.5) = 2. A camp HP of 0 gives -1, which skips
				// the clearing loop.
				radiusCampDelta = Mathf.RoundToInt ((1 + Mathf.Sin (Time.time * 12f)) * GameStatus.lightRadiusDelta * 0.5f);
			}
			int ringIndex;
			for (int r = 0; r <= radiusCampDelta; r++) {
				// The ring index is campHP / 4 + r, clamped to 0..184; campHP 400 with r = 2 gives
				// 102. Rings up to radiusCampDelta are cleared to fully transparent.
				ringIndex = Mathf.Min (184, Mathf.Max (0, GameStatus.campHP / 4 + r));
				try{
					changePointCount = ShadePrecordBank.lists [ringIndex].cord2s.Count;
				}catch{
					Debug.Log("list id="+( GameStatus.campHP / 4+r)+",campHp ="+ ( GameStatus.campHP / 4)+",r="+r);
					Debug.Log("changePointCount="+changePointCount);

				}
				for (int i = 0; i <changePointCount;i++) {
					GameStatus.lightTex.SetPixel (ShadePrecordBank.lists [ringIndex].cord2s [i].x, ShadePrecordBank.lists [ringIndex].cord2s [i].y, new Color (0f, 0f, 0f, 0f));
				}
			}
			// The remaining rings, up to lightRadiusDelta, are painted dark blue with alpha
			// currentAlphaScale. Together with the loop above, this makes the edge of the light
			// pulse.
			for (int r = radiusCampDelta + 1; r <= GameStatus.lightRadiusDelta; r++) {
				ringIndex = Mathf.Min (184, Mathf.Max (0, GameStatus.campHP / 4 + r));
				changePointCount = ShadePrecordBank.lists [ringIndex].cord2s.Count;
				for (int i = 0; i < changePointCount;i++) {
					GameStatus.lightTex.SetPixel (ShadePrecordBank.lists [ringIndex].cord2s [i].x, ShadePrecordBank.lists [ringIndex].cord2s [i].y, new Color (0f, 0f, 0.3f, GameStatus.currentAlphaScale));
				}
			}
			// SetPixel changes are only uploaded to the GPU when Apply is called, once per frame
			// after all rings are written.
			GameStatus.lightTex.Apply ();
		}
	}
}
