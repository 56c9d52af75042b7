/*
 * Builds the game's objects, attaching each script to a GameObject along with the components it
 * fetches, then turns typed lines into key, mouse and touch input, reflected button calls, frame
 * waits or a text picture of the screen. Build must run first: it resets the engine and fills the
 * canvas, bar and sound lists that Click and Show read later. Command runs between frames, so
 * anything it changes is seen by the scripts in the next RunFrame. Show reports state as of the
 * last frame and resets the one-shot sound counters it prints.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's scene, built as the engine would load it: each script on an object with the
/// components it looks up, blank placeholder art, the prefabs, and the UI buttons' targets. It
/// applies the typed commands of the start and prints the screen for `show`.
/// </summary>
public class Scene
{
    /// <summary>
    /// Press looks for a method name on BtnManager first and then on NetworkMain, and Click also
    /// calls NetworkMain directly.
    /// </summary>
    BtnManager buttons;
    NetworkMain network;
    Canvas fightCanvas, netLostCanvas;
    /// <summary>
    /// Kept in build order, which is the order Show prints the enabled canvases.
    /// </summary>
    readonly List<Canvas> canvases = new List<Canvas>();
    readonly List<RectTransform> hpBars = new List<RectTransform>();
    /// <summary>
    /// The one-shot sources from SoundManager.soundList; Show prints those played since the
    /// previous show and resets their counts.
    /// </summary>
    readonly List<AudioSource> sounds = new List<AudioSource>();
    /// <summary>
    /// These are started playing at build, so Show judges a loop as audible only by its volume
    /// being above zero.
    /// </summary>
    readonly List<AudioSource> loops = new List<AudioSource>();
    /// <summary>Frames left before the next command is read (`wait`).</summary>
    public int waitFrames;

    public static Scene Build(bool touch)
    {
        // With the invariant culture, "0.5" parses in float.Parse and Show formats with a dot,
        // whatever the machine's own settings are.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Reset clears the engine's object list, coroutines, input, GUI record and frame count, so
        // a second Build starts again from frame zero.
        Engine.Reset();
        // `--touch` makes the platform report Other instead of Windows, and this is the only
        // switch the scene has for touch.
        SystemInfo.operatingSystemFamily = touch ? OperatingSystemFamily.Other : OperatingSystemFamily.Windows;
        Scene scene = new Scene();

        MainGame main = new GameObject("MainGame").AddComponent<MainGame>();
        main.woodPrefab = Sprite("wood");
        // An inactive object is skipped by RunFrame, by Awake and by Show, so the wood object
        // serves only as a template.
        main.woodPrefab.SetActive(false);
        main.campFire = Sprite("campFire");
        main.campFire.AddComponent<AniCampFire>();
        // Characters also get an Animator, whose flags that are true Show appends to the sprite
        // line.
        main.player = new[] { Character<AniScriptHuman1>("human1"), Character<AniScriptHuman2>("human2"), Character<AniScriptGhost1>("ghost1"), Character<AniScriptGhost2>("ghost2") };
        main.tent = new[] { Tent<AniScriptTent1>("tent1"), Tent<AniScriptTent2>("tent2"), Tent<AniScriptTent3>("tent3"), Tent<AniScriptTent4>("tent4") };

        GameGUI gui = new GameObject("GameGUI").AddComponent<GameGUI>();
        gui.treeIcon = Blank("treeIcon");
        gui.humanWin = Blank("humanWin");
        gui.ghostWin = Blank("ghostWin");
        gui.joystickCircle = Blank("joystickCircle");
        gui.progressBarFrame = Blank("progressBarFrame");
        scene.buttons = new GameObject("BtnManager").AddComponent<BtnManager>();

        scene.CanvasWith<CanvasOfTitle>("title");
        scene.CanvasWith<CanvasOfChooseDifficulty>("difficulty");
        scene.fightCanvas = scene.CanvasWith<CanvasOfFight>("fight");
        // HP bars are parented to the fight canvas's transform, so they must be made after
        // fightCanvas is assigned above.
        scene.HpBar<HpBarCoffee1>("hpCoffee1");
        scene.HpBar<HpBarCoffee2>("hpCoffee2");
        scene.HpBar<HpBarCat1>("hpCat1");
        scene.HpBar<HpBarCat2>("hpCat2");
        scene.CanvasWith<CanvasOfSureToQuit>("sureToQuit");
        scene.CanvasWith<CanvasOfGameover>("gameover");
        scene.CanvasWith<CanvasOfLanPrepare>("lanPrepare");
        scene.CanvasWith<CanvasOfNetwaiting>("netWaiting");
        scene.netLostCanvas = scene.CanvasWith<CanvasOfNetLost>("netLost");
        scene.CanvasWith<CanvasOfNetGameComplete>("netGameComplete");

        SoundManager soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
        for (int i = 1; i <= GameStatus.soundCount; i++)
        {
            // Slot i-1 holds sound i: with a soundCount of 3, slots 0, 1 and 2 hold sound1, sound2
            // and sound3.
            soundManager.soundList[i - 1] = new GameObject("sound" + i);
            scene.sounds.Add(soundManager.soundList[i - 1].AddComponent<AudioSource>());
        }
        scene.Loop<SoundOfMenuBGM>("menuMusic");
        scene.Loop<SoundOfFightBGM>("fightMusic");
        scene.Loop<SoundOfCampFire>("campFireSound");
        scene.Loop<SoundOfHumanFoot>("footsteps");
        scene.Loop<SoundOfHumanInDark>("darkness");

        GameObject publicStatus = new GameObject("publicStatus");
        // The spawned prefabs stay inactive, so they never get Awake or frame calls themselves.
        // The client instantiates them by their names, "publicStatus" and "player".
        publicStatus.SetActive(false);
        publicStatus.AddComponent<NetworkIdentity>();
        publicStatus.AddComponent<NetPublicStatus>();
        GameObject player = new GameObject("player");
        player.SetActive(false);
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<PlayerSpawnMother>().publicPrefab = publicStatus;
        GameObject net = new GameObject("NetworkManager");
        NetworkManager manager = net.AddComponent<NetworkManager>();
        manager.playerPrefab = player;
        // Spawned objects are looked up by name in spawnPrefabs plus playerPrefab, so publicStatus
        // must be registered here.
        manager.spawnPrefabs.Add(publicStatus);
        net.AddComponent<NetworkDiscoveryMain>();
        scene.network = net.AddComponent<NetworkMain>();
        return scene;
    }

    /// <summary>
    /// A 1x1 white texture carrying a name, so a DrawTexture line in Show can print which art was
    /// drawn.
    /// </summary>
    static Texture2D Blank(string name)
    {
        Texture2D texture = new Texture2D(1, 1);
        texture.name = name;
        texture.SetPixel(0, 0, Color.white);
        return texture;
    }

    static GameObject Sprite(string name)
    {
        GameObject go = new GameObject(name);
        // The sprite spans the whole 1x1 texture with its pivot in the centre.
        go.AddComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(Blank(name), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        return go;
    }

    static GameObject Character<T>(string name) where T : MonoBehaviour
    {
        GameObject go = Sprite(name);
        go.AddComponent<Animator>();
        go.AddComponent<T>();
        return go;
    }

    static GameObject Tent<T>(string name) where T : MonoBehaviour
    {
        GameObject go = Sprite(name);
        go.AddComponent<T>();
        return go;
    }

    Canvas CanvasWith<T>(string name) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        canvases.Add(go.AddComponent<Canvas>());
        go.AddComponent<T>();
        // Last() is the Canvas added two lines above, returned so Build can keep the ones it needs
        // later.
        return canvases.Last();
    }

    void HpBar<T>(string name) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        hpBars.Add(go.AddComponent<RectTransform>());
        go.transform.parent = fightCanvas.transform;
        go.AddComponent<T>();
    }

    void Loop<T>(string name) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        AudioSource source = go.AddComponent<AudioSource>();
        source.loop = true;
        source.Play();
        loops.Add(source);
        go.AddComponent<T>();
    }

    /// <summary>Applies one typed command; returns what `show` prints, else null.</summary>
    public string Command(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless and a blank line returns null
        // without doing anything. A missing argument throws, and the start prints that error as a
        // message.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return null;
        switch (words[0])
        {
            case "button":
                // An optional third word is passed as one int argument: "button Name 2" calls
                // Name(2), while "button Name" calls it with no arguments.
                Press(words[1], words.Length > 2 ? new object[] { int.Parse(words[2]) } : null);
                break;
            case "press":
                // Key names are case-sensitive here ("Escape", not "escape"), unlike touch phases,
                // which are parsed ignoring case.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "release":
                Input.ReleaseKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "click":
            case "rightclick":
                // "click" is mouse button 0 and "rightclick" is button 1; x and y are screen
                // pixels.
                Click(words[0] == "click" ? 0 : 1, float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "touch":
                Input.SetTouch(int.Parse(words[1]), new Vector2(float.Parse(words[2]), float.Parse(words[3])), Enum.Parse<TouchPhase>(words[4], true));
                break;
            case "wait":
                // Seconds become frames at 60 a second: "wait 1.5" gives 90. The start counts this
                // down by one each frame before it reads another line.
                waitFrames = (int)Math.Round(float.Parse(words[1]) * 60);
                break;
            case "show":
                return Show();
            case "quit":
                Engine.quitRequested = true;
                break;
            default:
                throw new ArgumentException("no such command");
        }
        return null;
    }

    /// <summary>The UI button that calls this public method of BtnManager or NetworkMain.</summary>
    void Press(string method, object[] arguments)
    {
        // A name found on BtnManager wins even if NetworkMain has it too. A name on neither leaves
        // the second lookup null, and the exception from that is printed by the start.
        MonoBehaviour target = buttons.GetType().GetMethod(method) != null ? buttons : (MonoBehaviour)network;
        target.GetType().GetMethod(method).Invoke(target, arguments);
    }

    /// <summary>
    /// A mouse button let go at a screen pixel (origin bottom left). The net-lost canvas's button
    /// covers the top-right corner, x >= 1200 and y >= 640, and calls NetworkMain.disconnectLanGame.
    /// </summary>
    void Click(int button, float x, float y)
    {
        // The release is recorded for scripts to see for one frame. For example, "click 1250 700"
        // while the net-lost canvas is enabled also disconnects at once.
        Input.ReleaseMouseButton(button, new Vector3(x, y, 0f));
        if (button == 0 && netLostCanvas.enabled && x >= 1200 && y >= 640)
            network.disconnectLanGame();
    }

    public string Show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (Canvas canvas in canvases.Where(c => c.enabled))
            screen.AppendLine("canvas " + canvas.name);
        // GUI.drawn holds only what OnGUI drew in the last frame, because RunFrame clears it
        // before OnGUI. Entries with text are labels, others print their texture's name.
        foreach (GUI.Drawn drawn in GUI.drawn)
            screen.AppendLine(string.Format("{0} ({1:0},{2:0}) {3}", drawn.text != null ? "label" : "texture", drawn.rect.x, drawn.rect.y, drawn.text != null ? drawn.text.Replace("\n", " | ") : drawn.texture.name));
        foreach (GameObject go in Engine.objects.Where(o => o.activeSelf && o.GetComponent<SpriteRenderer>() != null))
        {
            Vector3 place = go.transform.position;
            // Sprites beyond ±6.4 in x or ±3.6 in y are left out, so one at x = 7 is not printed.
            if (Math.Abs(place.x) > 6.4f || Math.Abs(place.y) > 3.6f)
                continue;
            SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
            screen.AppendFormat("sprite {0} ({1:0.00},{2:0.00}) scale ({3:0.00},{4:0.00})", go.name, place.x, place.y, go.transform.localScale.x, go.transform.localScale.y);
            if (!renderer.color.Equals(Color.white))
                screen.Append(" color " + renderer.color);
            Animator animator = go.GetComponent<Animator>();
            if (animator != null)
                foreach (KeyValuePair<string, bool> flag in animator.flags.Where(f => f.Value))
                    screen.Append(" " + flag.Key);
            // For the light texture, the number of fully transparent texels is printed.
            if (renderer.sprite.texture == GameStatus.lightTex)
                screen.Append(" clear " + ClearTexels(GameStatus.lightTex));
            screen.AppendLine();
        }
        if (fightCanvas.enabled)
            foreach (RectTransform bar in hpBars)
                screen.AppendLine(string.Format("hpbar {0} {1:0.00}", bar.name, bar.localScale.x));
        foreach (AudioSource sound in sounds.Where(s => s.timesPlayed > 0))
        {
            screen.AppendLine("played " + sound.name);
            sound.timesPlayed = 0;
        }
        foreach (AudioSource loop in loops.Where(s => s.volume > 0))
            screen.AppendLine("loop " + loop.name);
        return screen.ToString();
    }

    /// <summary>
    /// Only an alpha of exactly zero counts, so partly transparent texels are not included.
    /// </summary>
    static int ClearTexels(Texture2D texture)
    {
        int count = 0;
        for (int x = 0; x < texture.width; x++)
            for (int y = 0; y < texture.height; y++)
                if (texture.GetPixel(x, y).a == 0f)
                    count++;
        return count;
    }
}
