using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using TMPro;

namespace PelnoNor.Example
{
    /// <summary>
    /// The start: its arguments are the lobby players as NAME=R,G,B, the first the host's own; standard input is
    /// the typed input, one command a line. Prints the state after each wait.
    /// </summary>
    public static class csProgram
    {
        private const string USAGE = "usage: axis NAME VALUE | button NAME on|off | key Q|E | mouse X Y | remote N X Y | wait SECONDS | finish";

        public static int Main(string[] _arguments)
        {
            var lobbyPlayers = new List<KeyValuePair<string, Color>>();

            foreach (string argument in _arguments)
            {
                string[] parts = argument.Split('=', ',');
                float[] color = parts.Skip(1).Select(Number).ToArray();

                if (parts.Length == 4 && !color.Any(float.IsNaN))
                {
                    lobbyPlayers.Add(new KeyValuePair<string, Color>(parts[0], new Color(color[0], color[1], color[2])));
                }
            }

            if (lobbyPlayers.Count == 0 || lobbyPlayers.Count != _arguments.Length)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- NAME=R,G,B [NAME=R,G,B ...] < script");
                return 2;
            }

            var arena = new csArena(lobbyPlayers);
            string line;

            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                if (words.Length == 0)
                {
                    continue;
                }

                if (!Run(arena, words))
                {
                    Console.Error.WriteLine(USAGE);
                }
                else if (words[0] == "finish")
                {
                    // The lobby takes over: the arena scene is left.
                    return 0;
                }
            }

            return 0;
        }

        private static float Number(string _text)
        {
            return float.TryParse(_text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : float.NaN;
        }

        private static bool Run(csArena _arena, string[] _words)
        {
            float[] numbers = _words.Skip(1).Select(Number).ToArray();

            switch (_words[0])
            {
                case "axis" when _words.Length == 3 && !float.IsNaN(numbers[1]):
                    CrossPlatformInputManager.SetAxis(_words[1], numbers[1]);
                    return true;
                case "button" when _words.Length == 3 && (_words[2] == "on" || _words[2] == "off"):
                    if (_words[2] == "on")
                    {
                        CrossPlatformInputManager.SetButtonDown(_words[1]);
                    }
                    else
                    {
                        CrossPlatformInputManager.SetButtonUp(_words[1]);
                    }

                    return true;
                case "key" when _words.Length == 2 && (_words[1] == "Q" || _words[1] == "E"):
                    Input.PressKey(Enum.Parse<KeyCode>(_words[1]));
                    return true;
                case "mouse" when _words.Length == 3 && !numbers.Any(float.IsNaN):
                    CrossPlatformInputManager.mousePosition = new Vector3(numbers[0], numbers[1], 0.0f);
                    return true;
                case "remote" when _words.Length == 4 && int.TryParse(_words[1], out int remote) && remote >= 1 && remote < _arena._characters.Count && !numbers.Any(float.IsNaN):
                    _arena._characters[remote].GetPlayer().GetNetworkPlayer().CallCmdUpdatePlayerPosition(new Vector3(numbers[1], numbers[2], 0.0f));
                    return true;
                case "wait" when _words.Length == 2 && numbers[0] >= 0.0f:
                    Engine.Advance(numbers[0]);
                    PrintState(_arena);
                    return true;
                case "finish" when _words.Length == 1:
                    _arena._session.FinishSession();
                    PrintState(_arena);
                    return true;
                default:
                    return false;
            }
        }

        private static void PrintState(csArena _arena)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:F2} s, timer {1}", Time.time, _arena._textTimer.text));

            foreach (csCharacter character in _arena._characters)
            {
                csNetworkPlayer networkPlayer = character.GetPlayer().GetNetworkPlayer();

                Console.WriteLine("  " + Engine.Read<TextMeshPro>(networkPlayer, "_textName").text
                    + ": position " + character.GetPosition()
                    + ", velocity " + character.GetComponent<Rigidbody2D>().velocity
                    + (Engine.Read<bool>(character, "_isAlive") ? ", alive" : ", dead")
                    + ", gravity " + character.GetGravityVector());
            }

            foreach (csProjectile projectile in UnityEngine.Object.FindObjectsOfType<csProjectile>())
            {
                Console.WriteLine("  projectile at " + (Vector2)projectile.transform.position);
            }

            if (_arena._leaderboard.activeSelf)
            {
                Console.WriteLine("  leaderboard:\n    " + _arena._textLeaderboard.text.TrimEnd('\n').Replace("\n", "\n    "));
            }

            Console.WriteLine(NetworkServer.active ? "  host running" : "  host stopped");
        }
    }
}
