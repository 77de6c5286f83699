// The start: plays the engine's part for the game's scripts. Registers the scenes and the server
// stand-ins, loads a scene, then runs the commands read from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = "save", scene = "PlayScene";
        float away = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--away") away = Number(args[i + 1]);
        }
        Directory.CreateDirectory(data);
        Scenes.Start(Path.GetFullPath(data), scene);
        if (away > 0) Away(away);

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
            try
            {
                if (parts[0] == "quit") break;
                Run(parts, line.Trim());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("host: " + line.Trim() + ": " + e.Message);
            }
            if (Engine.QuitRequested) break;
        }
        if (!Engine.QuitRequested) Engine.Quit();
        Engine.Step();
        return Engine.ExceptionCount > 0 ? 1 : 0;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // --away S: the game was closed S seconds longer than the machine's clock says. The game measures
    // time away on that clock (GHTime); once it has loaded, GHTime's own event tells it of the S seconds
    // more, as it does when the game comes back from the background.
    static void Away(float seconds)
    {
        for (int i = 0; i < 600 && !(GameController.Instance != null && GameController.isGameLoaded); i++) Engine.Step();
        if (GHTime.Instance != null && GHTime.Instance.InactiveElapsedTime != null) GHTime.Instance.InactiveElapsedTime(seconds);
    }

    static void Run(string[] parts, string line)
    {
        switch (parts[0])
        {
            case "wait": Engine.RunSeconds(Number(parts[1])); break;
            case "tap": Engine.Tap(Number(parts[1]), Number(parts[2])); Engine.Step(2); break;
            // swipe X1 Y1 X2 Y2: a touch that goes down, moves across in 12 frames (a fifth of a second) and comes up.
            case "swipe": float[] n = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(Number).ToArray(); Engine.Swipe(n[0], n[1], n[2], n[3], 12); Engine.Step(14); break;
            case "click": Find<tk2dUIItem>(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 1).SimulateClick(); Engine.Step(); break;
            case "type": SetText(parts[1], parts.Length > 2 ? parts[2] : ""); Engine.Step(); break;
            case "keyboard": Engine.TypeOnKeyboard(line.Substring(Math.Min(line.Length, 9))); Engine.Step(); break;
            case "key": Engine.PressKey(Enum.Parse<KeyCode>(parts[1])); Engine.Step(); break;
            case "screen": Screen(); break;
            case "pause": Engine.SendPause(true); Engine.Step(); break;
            case "resume": Engine.SendPause(false); Engine.Step(); break;
            // later S: the server's clock moves S seconds on (the phone's clock is the machine's and does not).
            case "later": GameServer.AdvanceTime(TimeSpan.FromSeconds(Number(parts[1]))); break;
            case "server": Console.WriteLine(GameServer.Call(parts[1], parts[2].Split(' ')[0], parts[2].Contains(' ') ? parts[2].Substring(parts[2].IndexOf(' ') + 1) : "{}")); Engine.Step(); break;
            default: Console.Error.WriteLine("host: unknown command " + parts[0]); break;
        }
    }

    // The nth (from 1) active object whose path ends with PATH and has a T.
    static T Find<T>(string path, int nth = 1) where T : Component
    {
        foreach (GameObject g in Engine.AllObjects)
        {
            if (!g.activeInHierarchy) continue;
            string p = Engine.PathOf(g);
            if (p != path && !p.EndsWith("/" + path)) continue;
            T c = g.GetComponent<T>();
            if (c != null && --nth == 0) return c;
        }
        throw new InvalidOperationException("no active " + typeof(T).Name + " at " + path);
    }

    static void SetText(string path, string text)
    {
        foreach (GameObject g in Engine.AllObjects)
        {
            string p = Engine.PathOf(g);
            if (!g.activeInHierarchy || (p != path && !p.EndsWith("/" + path))) continue;
            var input = g.GetComponent<tk2dUITextInput>();
            if (input != null) { input.Text = text; return; }
            var field = g.GetComponent<UnityEngine.UI.InputField>();
            if (field != null) { field.text = text; return; }
        }
        throw new InvalidOperationException("no active text input at " + path);
    }

    static void Screen()
    {
        foreach (GameObject g in Engine.AllObjects.Where(o => o.activeInHierarchy))
        {
            string text = g.GetComponent<TMP_Text>()?.text ?? g.GetComponent<TextMesh>()?.text
                ?? g.GetComponent<tk2dTextMesh>()?.text ?? g.GetComponent<UnityEngine.UI.Text>()?.text;
            if (!string.IsNullOrEmpty(text)) Console.WriteLine(Engine.PathOf(g) + ": " + text.Replace("\n", "\\n"));
        }
    }
}
