using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Headless;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A run of the game through the player's scenes, driven with the player's typed commands and
    /// read off the screen. Disposing it fails the test if a script threw anything not expected.
    /// </summary>
    public sealed class Play : IDisposable
    {
        public readonly string Data;
        public readonly List<string> Log = Engine.Log;
        public int ExpectedExceptions;
        Session m_session;

        public Play(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool free = false, string scene = "Splashes", string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Start(platform, free, scene);
        }

        /// <summary>Starts the program (again) on the same saved data.</summary>
        public void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool free = false, string scene = "Splashes")
        {
            m_session = new Session(new Options { Platform = platform, Free = free, Scene = scene, DataPath = Data }, null);
        }

        public Play Do(params string[] commands)
        {
            foreach (string command in commands) m_session.Run(command);
            return this;
        }

        /// <summary>Boots through the splashes and waits for the main menu to settle.</summary>
        public Play ToMainMenu() { return Do("wait 6", "wait 0.5"); }

        /// <summary>Plays the first game's tutorial level through and goes back to the main menu.</summary>
        public Play FinishTutorial()
        {
            ToMainMenu().Do("click Standard", "wait 0.5", "click Normal", "wait 1.5", "click Bottom Of Screen", "click Bottom Of Screen", "wait 0.1");
            foreach (string item in ReadGrid().correct) Do("click " + item);
            return Do("click Pause", "click Exit", "wait 1.5");
        }

        /// <summary>From the main menu: picks a mode (and a skill) and waits for the game to load.</summary>
        public Play StartGame(string mode, string skill = null)
        {
            Do("click " + mode, "wait 0.5");
            return Do(skill == null ? "wait 1" : "click " + skill, "wait 1.5");
        }

        public void Dispose()
        {
            int thrown = Engine.Exceptions.Count;
            try { Directory.Delete(Data, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            Assert.True(thrown == ExpectedExceptions, string.Join("\n", Log.Where(l => l.StartsWith("exception"))));
        }

        public static GameObject Find(string name) { return Session.Find(name); }

        public static bool Shown(string name) { return Find(name) != null; }

        /// <summary>The words on an active, enabled text, or null.</summary>
        public static string Text(string name)
        {
            Text text = Find(name)?.GetComponent<Text>();
            return text != null && text.enabled ? text.text : null;
        }

        public static SpriteRenderer Sprite(string name)
        {
            SpriteRenderer sprite = Find(name)?.GetComponent<SpriteRenderer>();
            return sprite != null && sprite.enabled ? sprite : null;
        }

        public static bool Interactable(string name) { return Find(name).GetComponent<Button>().interactable; }

        public static bool On(string name) { return Find(name).GetComponent<Toggle>().isOn; }

        public int Count(string line) { return Log.Count(l => l == line); }

        public bool Said(string line) { return Log.Contains(line); }

        public void ClearLog() { Log.Clear(); }

        /// <summary>The items on screen that the rules shown ask for, and those they forbid.</summary>
        public static (List<string> correct, List<string> wrong, List<string> neutral) ReadGrid()
        {
            var click = Rules("Click Rule ");
            var not = Rules("Not Rule ");
            var correct = new List<string>();
            var wrong = new List<string>();
            var neutral = new List<string>();
            for (int i = 0; i < 25; i++)
            {
                SpriteRenderer item = Sprite("Item " + i);
                if (item == null) continue;
                string shape = item.sprite.name.Substring("button".Length);
                bool forbidden = not.colors.Contains(item.color) || not.shapes.Contains(shape);
                bool asked = click.colors.Contains(item.color) || click.shapes.Contains(shape);
                (forbidden ? wrong : asked ? correct : neutral).Add("Item " + i);
            }
            return (correct, wrong, neutral);
        }

        static (List<Color> colors, List<string> shapes) Rules(string prefix)
        {
            var colors = new List<Color>();
            var shapes = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                SpriteRenderer rule = Sprite(prefix + i);
                if (rule == null) continue;
                if (rule.sprite.name == "iconNoShape") colors.Add(rule.color);
                else shapes.Add(rule.sprite.name.Substring("icon".Length));
            }
            return (colors, shapes);
        }

        /// <summary>From the level message: starts the level and presses every item asked for.</summary>
        public (List<string> correct, List<string> wrong, List<string> neutral) ClearLevel()
        {
            Do("tap", "wait 0.1");
            var grid = ReadGrid();
            foreach (string item in grid.correct) Do("click " + item);
            return grid;
        }

        /// <summary>Presses the first item the rules forbid.</summary>
        public void Mistake()
        {
            Do("click " + ReadGrid().wrong[0]);
        }
    }
}
