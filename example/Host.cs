// The start: plays the engine's part for the game's scripts. It builds scene 0, runs frames in real
// time and takes typed commands, one a line: click PATH, show, pause, resume, push TITLE: BODY, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    public static void Main()
    {
        Scene0.Register();
        Engine.LoadSceneNow(0);
        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.Add("quit");
        }) { IsBackground = true }.Start();
        while (!Engine.QuitRequested)
        {
            while (input.TryTake(out string line))
            {
                string reply = Command(line.Trim());
                if (reply == null) return;
                Console.WriteLine(reply);
            }
            Frame();
            Thread.Sleep(20);
        }
    }

    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double last;
    static bool paused;

    /// <summary>Runs a frame for the real time since the last one. A paused app runs none, and the time
    /// away counts in no frame.</summary>
    public static void Frame()
    {
        double now = clock.Elapsed.TotalSeconds;
        if (!paused) Engine.Step((float)(now - last));
        last = now;
    }

    /// <summary>Does one typed command and answers what it did; null for quit.</summary>
    public static string Command(string line)
    {
        string[] words = line.Split(' ', 2);
        switch (words[0])
        {
            case "click": return words.Length < 2 ? "click what?" : Click(words[1]);
            case "show": return Show();
            case "pause":
                // As on Android: the pause first, then the focus; on return the same order.
                paused = true;
                Engine.Broadcast("OnApplicationPause", true);
                Engine.Broadcast("OnApplicationFocus", false);
                return "paused";
            case "resume":
                paused = false;
                Engine.Broadcast("OnApplicationPause", false);
                Engine.Broadcast("OnApplicationFocus", true);
                return "resumed";
            case "push":
                string[] push = words.Length < 2 ? new string[0] : words[1].Split(':', 2);
                if (push.Length < 2) return "push TITLE: BODY";
                FirebaseMessaging.Deliver(new FirebaseMessage { Notification = new FirebaseNotification { Title = push[0].Trim(), Body = push[1].Trim() } });
                return "pushed";
            case "quit": return null;
            case "": return string.Empty;
            default: return "commands: click PATH, show, pause, resume, push TITLE: BODY, quit";
        }
    }

    static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

    /// <summary>The newest active object whose path is PATH or ends with /PATH.</summary>
    public static GameObject Find(string path) =>
        Live().LastOrDefault(g => { string p = PathOf(g); return p == path || p.EndsWith("/" + path); });

    static GameObject[] Live() => Engine.Roots.SelectMany(Tree).Where(g => g.activeInHierarchy).ToArray();

    static System.Collections.Generic.IEnumerable<GameObject> Tree(GameObject g) =>
        new[] { g }.Concat(Enumerable.Range(0, g.transform.childCount).SelectMany(i => Tree(g.transform.GetChild(i).gameObject)));

    public static string Click(string path)
    {
        GameObject target = Find(path);
        if (target == null) return "nothing active at " + path;
        string reply = "clicked " + PathOf(target);
        Engine.Run(() =>
        {
            Button button = target.GetComponent<Button>();
            CardBehaviour card = target.GetComponent<CardBehaviour>();
            if (button != null && button.interactable && button.enabled)
            {
                EventSystem.current.currentSelectedGameObject = target;
                button.onClick.Invoke();
            }
            else if (card != null && target.GetComponent<BoxCollider2D>().enabled)
                target.SendMessage("OnMouseDown");
            else
                reply = PathOf(target) + " does not take a click now";
        });
        return reply;
    }

    /// <summary>The active objects that say or take something: texts, buttons and playable cards.</summary>
    public static string Show()
    {
        var text = new StringBuilder();
        foreach (GameObject g in Live())
        {
            Text label = g.GetComponent<Text>();
            Button button = g.GetComponent<Button>();
            CardBehaviour card = g.GetComponent<CardBehaviour>();
            if (label != null && label.text.Length > 0) text.AppendLine(PathOf(g) + " \"" + label.text + "\"");
            else if (button != null) text.AppendLine(PathOf(g) + (button.interactable ? " [button]" : " [button, disabled]"));
            else if (card != null)
            {
                // The hand lies along the bottom of the screen; the rest are on the table.
                string state = g.transform.position.y > -3 ? "table" : !g.GetComponent<BoxCollider2D>().enabled ? "hand"
                    : g.GetComponent<SpriteRenderer>().color == Color.white ? "hand, playable" : "hand, dimmed";
                text.AppendLine(PathOf(g) + " [card, " + state + "]");
            }
        }
        return text.ToString().TrimEnd();
    }
}
