using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PelnoNor.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelnoNor.Tests
{
    /// <summary>
    /// The example's arena with Ann (the host's own player) and Bob (a remote client's), and the stand-in's clock.
    /// </summary>
    internal static class csTestArena
    {
        public static csArena New()
        {
            return new csArena(new List<KeyValuePair<string, Color>>
            {
                new KeyValuePair<string, Color>("Ann", new Color(1.0f, 0.0f, 0.0f)),
                new KeyValuePair<string, Color>("Bob", new Color(0.0f, 0.0f, 1.0f))
            });
        }

        /// <summary>
        /// Plays frames until that many more physics steps have run.
        /// </summary>
        public static void FixedSteps(int _count)
        {
            int target = Steps() + _count;

            while (Steps() < target)
            {
                Engine.Advance(Engine.FRAME_TIME);
            }
        }

        private static int Steps() => (int)(Time.time / Time.fixedDeltaTime + 1e-3f);

        /// <summary>
        /// What the game logs to the console while it plays.
        /// </summary>
        public static string Logged(Action _play)
        {
            var log = new StringWriter();
            TextWriter output = Console.Out;
            Console.SetOut(log);

            try
            {
                _play();
            }
            finally
            {
                Console.SetOut(output);
            }

            return log.ToString();
        }

        public static bool Alive(csCharacter _character) => Engine.Read<bool>(_character, "_isAlive");

        public static csNetworkPlayer Network(csCharacter _character) => _character.GetPlayer().GetNetworkPlayer();

        public static Vector2 Velocity(csCharacter _character) => _character.GetComponent<Rigidbody2D>().velocity;
    }
}
