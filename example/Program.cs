// The host's part, in Unity's place: starts the Davinci server stand-in, loads the game's scene
// pointed at it, and plays the game from lines typed on standard input, answering each with what
// changed on screen. At the end of input PlayerPrefs are saved, so the next start goes on from
// there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using DavinciServer;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    private static readonly Dictionary<GameObject, bool> shownObjects = new Dictionary<GameObject, bool>();
    private static readonly Dictionary<GameObject, GameObject> parents = new Dictionary<GameObject, GameObject>();
    private static readonly Dictionary<Text, string> shownTexts = new Dictionary<Text, string>();
    private static int shownWiped = -1;

    public static void Main()
    {
        string usersFile = Environment.GetEnvironmentVariable("DAVINCI_USERS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "davinci-users.json");
        DavinciServerStandIn server = new DavinciServerStandIn(Encoding.UTF8.GetBytes(GameScene.SharedKey), usersFile);
        server.Start();

        GameScene scene = GameScene.Load(server.Url);
        scene.Play(1f / 60f);
        PrintChanges(scene);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string answer = Play(scene, line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (answer != null)
            {
                Console.WriteLine(answer);
            }
            PrintChanges(scene);
        }

        PlayerPrefs.Save();
        server.Stop();
    }

    /// <summary>
    /// Plays one input line; returns a line to print when it can't.
    /// </summary>
    private static string Play(GameScene scene, string[] words)
    {
        float x1, y1, x2, y2, seconds;
        KeyCode key;
        if (words.Length == 5 && words[0] == "drag" && TryParse(words[1], out x1) && TryParse(words[2], out y1)
            && TryParse(words[3], out x2) && TryParse(words[4], out y2))
        {
            scene.Drag(new Vector3(x1, y1, 0f), new Vector3(x2, y2, 0f));
        }
        else if (words.Length == 2 && words[0] == "tap")
        {
            return scene.Tap(words[1]);
        }
        else if (words.Length == 2 && words[0] == "key" && Enum.TryParse(words[1], out key))
        {
            Input.PressKey(key);
            scene.Play(1f / 60f);
        }
        else if (words.Length == 1 && (words[0] == "pause" || words[0] == "resume"))
        {
            Engine.Pause(words[0] == "pause");
        }
        else if (words.Length == 2 && words[0] == "wait" && TryParse(words[1], out seconds))
        {
            scene.Play(seconds);
        }
        else if (words.Length > 0)
        {
            return "not understood: " + string.Join(" ", words) + " (drag X1 Y1 X2 Y2, tap NAME, key NAME, pause, resume, wait SECONDS)";
        }
        return null;
    }

    private static bool TryParse(string word, out float value)
    {
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Prints each object shown or hidden, each Text that came on screen or changed, and how much
    /// of the window is wiped.
    /// </summary>
    private static void PrintChanges(GameScene scene)
    {
        HashSet<GameObject> live = new HashSet<GameObject>(Engine.GameObjects);
        HashSet<GameObject> known = new HashSet<GameObject>(shownObjects.Keys);
        foreach (GameObject gone in known)
        {
            if (!live.Contains(gone))
            {
                // A removed object is told once, not once for each of its children.
                if (shownObjects[gone] && ((object)parents[gone] == null || live.Contains(parents[gone])))
                {
                    Console.WriteLine("removed " + gone.name);
                }
                shownObjects.Remove(gone);
                parents.Remove(gone);
            }
        }
        foreach (GameObject gameObject in Engine.GameObjects)
        {
            bool shown = gameObject.activeInHierarchy;
            bool wasShown;
            if (shownObjects.TryGetValue(gameObject, out wasShown))
            {
                if (wasShown != gameObject.activeSelf)
                {
                    Console.WriteLine((gameObject.activeSelf ? "shown " : "hidden ") + gameObject.name);
                }
            }
            else
            {
                Transform parent = gameObject.transform.parent;
                parents[gameObject] = parent == null ? null : parent.gameObject;
                // A new object is told once, not once for each of its children.
                if (shown && (parent == null || known.Contains(parent.gameObject)))
                {
                    Console.WriteLine("shown " + gameObject.name);
                }
            }
            shownObjects[gameObject] = gameObject.activeSelf;

            Text text = gameObject.GetComponent<Text>();
            if (text == null)
            {
                continue;
            }
            string shownText;
            if (!shown)
            {
                shownTexts.Remove(text);
            }
            else if (!shownTexts.TryGetValue(text, out shownText) || shownText != text.text)
            {
                Console.WriteLine(gameObject.name + ": " + text.text);
                shownTexts[text] = text.text;
            }
        }
        int wiped = Mathf.RoundToInt(scene.Wiped() * 100f);
        if (wiped != shownWiped)
        {
            Console.WriteLine("Window: " + wiped + "% wiped");
            shownWiped = wiped;
        }
    }
}
