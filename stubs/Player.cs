// Stand-in for the phone's screen and touch: the player runs the frames and takes one command a line
// (tap, drag, press, key, wait, show), each followed by one second of frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    public class Player
    {
        private const int FramesPerSecond = 30;
        private readonly bool realTime;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly float startTime = Engine.time;

        /// <summary>realTime: frames are paced to the clock, as on a phone; otherwise they run at once.</summary>
        public Player(bool realTime = true)
        {
            this.realTime = realTime;
        }

        /// <summary>Reads commands until the end of input or until the game quits; prints what they answer.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            Frames(FramesPerSecond);
            string line;
            while (!Engine.quit && (line = input.ReadLine()) != null)
            {
                output.Write(Do(line));
            }
            if (Engine.quit) output.WriteLine("The game quit.");
        }

        /// <summary>Carries out one command and the second of frames after it; returns what it prints.</summary>
        public string Do(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return "";
            string answer = "";
            int[] n = words.Skip(1).Select(w => int.TryParse(w, out int v) ? v : 0).ToArray();
            switch (words[0])
            {
                case "tap" when n.Length == 2:
                    Touch(TouchPhase.Began, n[0], n[1]);
                    Touch(TouchPhase.Ended, n[0], n[1]);
                    break;
                case "drag" when n.Length == 4:
                    Touch(TouchPhase.Began, n[0], n[1]);
                    for (int i = 1; i <= 10; i++) Touch(TouchPhase.Moved, n[0] + (n[2] - n[0]) * i / 10f, n[1] + (n[3] - n[1]) * i / 10f);
                    Touch(TouchPhase.Stationary, n[2], n[3]);
                    Touch(TouchPhase.Ended, n[2], n[3]);
                    break;
                case "press" when words.Length == 2:
                    answer = Press(words[1]);
                    break;
                case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                    Input.PressKey(key);
                    break;
                case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    Frames((int)Math.Round(seconds * FramesPerSecond));
                    break;
                case "show":
                    answer = Show();
                    break;
                default:
                    return "Commands: tap X Y | drag X1 Y1 X2 Y2 | press NAME | key NAME | wait SECONDS | show\n";
            }
            Frames(FramesPerSecond);
            return answer;
        }

        private void Touch(TouchPhase phase, float x, float y)
        {
            Input.SetTouch(phase, new Vector2(x, y));
            Frames(1);
        }

        private void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.quit; i++)
            {
                Engine.Frame();
                if (!realTime) continue;
                int ahead = (int)((Engine.time - startTime) * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
        }

        private static string Press(string name)
        {
            var button = Engine.components.OfType<Button>().FirstOrDefault(b => !b.IsDestroyed && b.name == name && b.gameObject.activeInHierarchy);
            if (button == null) return "No active button named " + name + ".\n";
            if (!button.interactable) return name + " is not interactable.\n";
            button.onClick.Invoke();
            return "";
        }

        /// <summary>A line for each active object that shows something, then the GUI labels of the last frame.</summary>
        public static string Show()
        {
            var screen = new StringBuilder("--- " + Engine.activeScene + " ---\n");
            foreach (var root in Engine.Roots.ToList()) ShowObject(root, 0, screen);
            foreach (var label in Engine.labels) screen.AppendLine("GUI label \"" + label + "\"");
            return screen.ToString();
        }

        private static void ShowObject(GameObject go, int depth, StringBuilder screen)
        {
            if (!go.activeSelf) return;
            var parts = new List<string>();
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.sprite != null)
            {
                Vector2 p = Camera.WorldToScreen(go.transform.position);
                parts.Add($"({Math.Round(p.x)}, {Math.Round(p.y)}) {sprite.sprite.name}");
            }
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.color.a > 0) parts.Add("image" + (image.sprite != null ? " " + image.sprite.name : ""));
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0) parts.Add("\"" + text.text + "\"");
            var button = go.GetComponent<Button>();
            if (button != null) parts.Add(button.interactable ? "[button]" : "[button, not interactable]");
            var slider = go.GetComponent<Slider>();
            if (slider != null) parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
            var audio = go.GetComponent<AudioSource>();
            if (audio != null && audio.isPlaying) parts.Add("playing, volume " + audio.volume.ToString("0.##", CultureInfo.InvariantCulture));
            if (parts.Count > 0) screen.AppendLine(new string(' ', depth * 2) + go.name + " " + string.Join(" ", parts));
            foreach (var child in go.transform.children.ToList()) ShowObject(child.gameObject, depth + 1, screen);
        }
    }
}
