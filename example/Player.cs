using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Object = UnityEngine.Object;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the Unity player's part for GameScene on the engine stand-in: builds the scene, turns
/// typed commands into touches and button taps, runs frames and prints the screen as text.
/// </summary>
public static class Player
{
    /// <summary>
    /// Run returns this text whenever a line matches neither command form, including a swipe with
    /// fewer than four numbers.
    /// </summary>
    public const string Usage = "commands: swipe R1 C1 R2 C2 (0-based cells, row 0 at the top) | press NAME | quit";

    /// <summary>
    /// One sprite shared by every prefab's SpriteRenderer; only its rect, 100 by 100, is set.
    /// </summary>
    static readonly Sprite blank = new Sprite { rect = new Rect(0, 0, 100, 100) };

    public static void Main()
    {
        Launch();
        Console.WriteLine(Usage);
        Console.WriteLine(Show());
        string line;
        // Input that runs out makes ReadLine give null and ends the loop, as does a line that is
        // quit once spaces are trimmed; every other line, empty ones too, goes to Run.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine(Run(line));
    }

    /// <summary>Starts the app afresh on a 1080x1920 screen and plays its first seconds.</summary>
    public static void Launch()
    {
        Engine.Restart();
        Screen.SetResolution(1080, 1920, true);
        // The builder must be registered before the load, because LoadScene only records the name
        // and the scene is built on the first frame that Run plays.
        SceneManager.RegisterScene("GameScene", BuildGameScene);
        SceneManager.LoadScene("GameScene");
        // Three seconds is 180 frames of 1/60 second; the scene is built and Start runs on the
        // first of them.
        Engine.Run(3f);
    }

    static void BuildGameScene()
    {
        new GameObject("Main Camera").AddComponent<Camera>();

        GameObject audio = new GameObject("AudioPlay");
        audio.AddComponent<AudioSource>();
        AudioPlay audioPlay = audio.AddComponent<AudioPlay>();
        SetSerialized(audioPlay, "clickClip", new AudioClip { name = "click" });
        SetSerialized(audioPlay, "touchClip", new AudioClip { name = "touch" });

        new GameObject("Ads").AddComponent<Ads>();
        new GameObject("AdmobRewardedAds").AddComponent<AdmobRewardedAds>();
        new GameObject("RewardAds").AddComponent<RewardAds>();

        GameObject ui = new GameObject("GameFace");
        GameFace face = ui.AddComponent<GameFace>();
        face.txtSumCount = Child(ui, "txtSumCount").AddComponent<Text>();
        face.txtShow = Child(ui, "txtShow").AddComponent<Text>();
        face.txtTargetNum = Child(ui, "txtTargetNum").AddComponent<Text>();
        face.txtCoin = Child(ui, "txtCoin").AddComponent<Text>();
        face.btnHint = Child(ui, "BtnHint").AddComponent<Button>();
        // Not held in any GameFace field; Show can still list it and press can still find it by
        // name.
        Child(ui, "BtnMoreHint").AddComponent<Button>();
        // Panel creates each dialog inactive with its buttons under it, so those buttons stay out
        // of FindObjectsOfType, and so out of press and Show, until the game activates the panel.
        face.canvasGuide = Panel(ui, "canvasGuide", "BtnCloseGuide");
        face.canvasHint = Panel(ui, "canvasHint", "BtnShowHintYes", "BtnShowHintNo");
        face.canvasNotEnoughCoin = Panel(ui, "canvasNotEnoughCoin", "BtnNotEnoughCoin_OK");
        face.canvasWatchVid = Panel(ui, "canvasWatchVid", "BtnWatchVid", "BtnNo");
        face.canvasSS = Panel(ui, "canvasSS", "BtnNext", "BtnRate");
        // Parented to canvasSS; Show prints its text only beside that panel.
        face.txtLevel = Child(face.canvasSS, "txtLevel").AddComponent<Text>();

        GameScene game = new GameObject("GameScene").AddComponent<GameScene>();
        // Board finds the board by the name NumberCell(Clone), which Instantiate gives to copies
        // of this prefab.
        game.bgNumPrefab = Prefab("NumberCell", true);
        game.txtBgPrefab = Prefab("BgDigit", true);
        game.txtShownPrefab = Prefab("Phrase", true);
        game.bgScreenPrefab = Prefab("ScreenCover", false);
        // One line for each run the largest (7x7) board can hold.
        game.lineRens = new GameObject("lineRens");
        for (int i = 0; i < 156; i++)
            Child(game.lineRens, "line" + i).AddComponent<LineRenderer>();
    }

    /// <summary>
    /// Writes a private instance field by reflection, as Unity fills serialized fields; a name that
    /// matches no such field makes GetField return null and the call throw.
    /// </summary>
    static void SetSerialized(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static GameObject Panel(GameObject parent, string name, params string[] buttons)
    {
        GameObject panel = Child(parent, name);
        foreach (string button in buttons)
            Child(panel, button).AddComponent<Button>();
        panel.SetActive(false);
        return panel;
    }

    static GameObject Prefab(string name, bool withText)
    {
        GameObject prefab = new GameObject(name);
        // With text, the prefab gets a Text child holding a TextMeshPro, which Show reads through
        // GetComponentInChildren.
        prefab.AddComponent<SpriteRenderer>().sprite = blank;
        if (withText)
            Child(prefab, "Text").AddComponent<TextMeshPro>();
        return prefab;
    }

    /// <summary>Runs one typed command, then three seconds of frames, and returns the screen.</summary>
    public static string Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Words after the first become numbers, and any non-number becomes -1 so the check below
        // rejects it: swipe 0 1 x 2 gives 0, 1, -1, 2 and returns Usage. Numbers past the board's
        // edge are not rejected; Swipe then touches a point off the board.
        int[] cells = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : -1).ToArray();
        if (words.Length == 5 && words[0] == "swipe" && cells.All(n => n >= 0))
            Swipe(cells[0], cells[1], cells[2], cells[3]);
        else if (words.Length == 2 && words[0] == "press")
        {
            // Only buttons under active objects are found, so press BtnNext works only while
            // canvasSS is showing.
            Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == words[1]);
            if (button == null)
                return words[1] + " is not on screen";
            // The button's name doubles as the name of a public GameFace method, called with no
            // arguments; if there is no such method, GetMethod gives null and the call throws.
            typeof(GameFace).GetMethod(words[1]).Invoke(GameFace.Inst, null);
        }
        else
            return Usage;
        // Each accepted command plays 180 frames, so whatever the game schedules within three
        // seconds has happened before the screen is read.
        Engine.Run(3f);
        return Show();
    }

    /// <summary>The number cells as the player sees them, row 0 at the top.</summary>
    public static GameObject[,] Board()
    {
        // Cells are the active sprites named NumberCell(Clone), sorted top row first (higher y),
        // then left to right within a row.
        GameObject[] cells = Object.FindObjectsOfType<SpriteRenderer>().Select(s => s.gameObject)
            .Where(go => go.name == "NumberCell(Clone)")
            .OrderByDescending(go => go.transform.position.y).ThenBy(go => go.transform.position.x).ToArray();
        // The count must be a square: 49 cells give n = 7, and cell k goes to row k / 7, column k
        // % 7, so k = 10 lands at row 1, column 3. No cells give an empty 0 by 0 board.
        int n = (int)Math.Sqrt(cells.Length);
        GameObject[,] board = new GameObject[n, n];
        for (int k = 0; k < cells.Length; k++)
            board[k / n, k % n] = cells[k];
        return board;
    }

    /// <summary>
    /// Touches the centre of one cell and drags over some frames to a quarter cell past the
    /// centre of the other, as a finger overshoots a little, then lets go.
    /// </summary>
    static void Swipe(int r1, int c1, int r2, int c2)
    {
        GameObject[,] board = Board();
        // Cell spacing is measured in screen pixels between the first two cells of row 0, and rows
        // step downward because screen y grows upward. With the camera's orthographic size of 5 on
        // a 1920-pixel-high screen, 1 world unit is 192 pixels.
        Vector3 origin = Camera.main.WorldToScreenPoint(board[0, 0].transform.position);
        float width = Camera.main.WorldToScreenPoint(board[0, 1].transform.position).x - origin.x;
        Vector3 from = new Vector3(origin.x + c1 * width, origin.y - r1 * width, 0);
        Vector3 to = new Vector3(origin.x + c2 * width, origin.y - r2 * width, 0);
        float length = Vector2.Distance(from, to);
        // A drag of zero length (the same cell twice) leaves to as it is, since the overshoot
        // divides by length. Otherwise t = 1 + width / 4 / length: with width 192 and a two-cell
        // drag of 384 pixels, t = 1.125 and to lands 48 pixels past the target centre.
        if (length > 0)
            to = Vector3.Lerp(from, to, 1 + width / 4 / length);
        // Seven held positions, one per frame; the NextFrame of the first frame sees the press
        // edge.
        for (int step = 0; step <= 6; step++)
        {
            Input.SetPointer(Vector3.Lerp(from, to, step / 6f), true);
            Engine.Frame();
        }
        // Releasing on a frame of its own gives the game one frame of GetMouseButtonUp at the
        // overshot point.
        Input.SetPointer(to, false);
        Engine.Frame();
    }

    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        GameObject[,] board = Board();
        for (int r = 0; r < board.GetLength(0); r++)
        {
            for (int c = 0; c < board.GetLength(1); c++)
            {
                TextMeshPro digit = board[r, c].GetComponentInChildren<TextMeshPro>();
                // A digit whose colour equals Common.red is shown in brackets and any other is
                // padded with spaces, so every cell takes the same width for a one-character
                // digit.
                screen.Append(digit.color.Equals((Color)Common.red) ? "[" + digit.text + "]" : " " + digit.text + " ");
            }
            screen.AppendLine();
        }
        GameFace face = GameFace.Inst;
        screen.AppendLine("target " + face.txtTargetNum.text + "   found " + face.txtSumCount.text + "   coins " + face.txtCoin.text);
        screen.AppendLine("sum " + face.txtShow.text);
        // Only active panels are listed, in this fixed order, and the level text is added for
        // canvasSS.
        foreach (GameObject panel in new[] { face.canvasGuide, face.canvasHint, face.canvasNotEnoughCoin, face.canvasWatchVid, face.canvasSS })
            if (panel.activeSelf)
                screen.AppendLine("panel " + panel.name + (panel == face.canvasSS ? ": " + face.txtLevel.text : ""));
        // Lists only buttons under active objects, which are the names that press can find.
        screen.Append("buttons " + string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name)));
        return screen.ToString();
    }
}
