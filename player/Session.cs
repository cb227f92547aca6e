using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facepunch.Steamworks;
using Headless;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Player
{
    public class Options
    {
        public RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public string DataPath = "player-data";
        public bool Free;
        public string Scene = "Splashes";
    }

    /// <summary>
    /// One run of the game: the engine started afresh with the player's scenes, the first scene
    /// loaded, and the typed commands carried out frame by frame.
    /// </summary>
    public class Session
    {
        public Session(Options options, Action<string> output)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            Engine.Output = output;
            Application.platform = options.Platform;
            Application.persistentDataPath = System.IO.Path.GetFullPath(options.DataPath);
            string[] prices = { "0.99", "1.99", "2.99", "5.99", "9.99", "19.99" };
            int[] tiers = { 1, 2, 3, 6, 10, 20 };
            for (int i = 0; i < tiers.Length; i++) StoreHost.Prices["iap.cognizer.tier" + tiers[i]] = "$" + prices[i];
            Scenes.Register(options.Free);
            Engine.LoadScene(options.Scene);
        }

        public bool Ended { get { return Engine.QuitRequested; } }

        public static GameObject Find(string name)
        {
            return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames && !Ended; i++) Engine.Frame();
        }

        /// <summary>Carries out one typed command (see the README).</summary>
        public void Run(string line)
        {
            Engine.Print("> " + line);
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string rest = string.Join(" ", words.Skip(1));
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return;
                case "click":
                    GameObject target = Find(rest);
                    if (target == null) { Engine.Print("no active object named " + rest); return; }
                    Engine.Click(target);
                    break;
                case "tap":
                    Engine.Tap();
                    break;
                case "slide":
                    string name = string.Join(" ", words.Skip(1).Take(words.Length - 2));
                    Slider slider = Find(name)?.GetComponent<Slider>();
                    if (slider == null) { Engine.Print("no active slider named " + name); return; }
                    Engine.Slide(slider, float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
                    break;
                case "back":
                    Engine.Key(KeyCode.Escape);
                    break;
                case "focus":
                    Engine.Focus(rest == "on");
                    break;
                case "steam":
                    SteamHost.Online = rest == "on";
                    Engine.Print("steam: " + (SteamHost.Online ? "connected" : "disconnected"));
                    return;
                case "show":
                    foreach (string row in Screen()) Engine.Print(row);
                    return;
                case "quit":
                    Engine.QuitRequested = true;
                    return;
                default:
                    Engine.Print("unknown command: " + words[0]);
                    return;
            }
            do Engine.Frame(); while (Engine.InputPending && !Ended);
        }

        /// <summary>What the screen shows: each active object's visible text, control state and sprite.</summary>
        public static IEnumerable<string> Screen()
        {
            yield return "scene " + Engine.ActiveScene;
            foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy).ToList())
            {
                if (go.transform.parent != null && go.transform.parent.gameObject.name == "Row") continue;
                List<string> parts = new List<string>();
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && text.text != "") parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"" + Tint(text.color));
                Button button = go.GetComponent<Button>();
                if (button != null) parts.Add("button" + (button.interactable ? "" : " disabled") + (text != null && !text.enabled ? " hidden" : ""));
                Toggle toggle = go.GetComponent<Toggle>();
                if (toggle != null) parts.Add((toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " disabled"));
                Slider slider = go.GetComponent<Slider>();
                if (slider != null) parts.Add("value " + Number(slider.value));
                SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
                if (sprite != null && sprite.enabled) parts.Add("sprite " + (sprite.sprite == null ? "none" : sprite.sprite.name) + " " + ColorText(sprite.color));
                Camera camera = go.GetComponent<Camera>();
                if (camera != null) parts.Add("background " + ColorText(camera.backgroundColor));
                if (parts.Count > 0) yield return go.name + ": " + string.Join("; ", parts);
            }
        }

        static string Tint(Color color) { return color == Color.white ? "" : " " + ColorText(color); }

        public static string ColorText(Color c)
        {
            return "(" + Number(c.r) + ", " + Number(c.g) + ", " + Number(c.b) + (c.a < 1f ? ", a=" + Number(c.a) : "") + ")";
        }

        static string Number(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
    }
}
