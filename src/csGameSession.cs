/*
 * Runs a 120-second match clock. The server counts a synced timer down, and each instance reacts
 * by ticking a sound, shrinking the danger zone and showing the time. At zero the game freezes
 * through the time scale and shows a leaderboard of kills. FinishSession unfreezes the game and
 * returns to the lobby.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Prototype.NetworkLobby;

namespace PelnoNor
{
    public class csGameSession : NetworkBehaviour, IGameSession
    {
        [SerializeField]
        private Text _textTimer;
        [SerializeField]
        private GameObject _leaderboard;
        [SerializeField]
        private Text _textLeaderboard;
        [SerializeField]
        private AudioSource _soundCounter;
        [SerializeField]
        private csDangerZone _dangerZone;
        /// <summary>
        /// Clients only read this synced value, so their display and sounds follow the server's
        /// countdown.
        /// </summary>
        [SyncVar]
        protected int _timer = INITIAL_TIMER_VALUE;
        private const int INITIAL_TIMER_VALUE = 120;
        private float _lastTimeUpdate;
        /// <summary>
        /// Starts out of range so the first frame always counts as a change.
        /// </summary>
        private int _lastTimerValue = int.MaxValue;
        private bool _gameOver;
        private float _gameStartTime;

        private void Start()
        {
            _gameStartTime = Time.time;
            _lastTimeUpdate = Time.time;
        }

        private void Update()
        {
            if (_timer > 0)
            {
                if (isServer)
                {
                    // Counts down one second per tick; a long frame still removes only one second.
                    if (Time.time - _lastTimeUpdate >= 1.0f)
                    {
                        _timer = _timer - 1;
                        _lastTimeUpdate = Time.time;
                    }
                }

                if (_timer != _lastTimerValue)
                {
                    // Plays once for each new value from 10 down to 1.
                    if (_timer > 0 && _timer <= 10 && _soundCounter)
                    {
                        _soundCounter.Play();
                    }

                    _lastTimerValue = _timer;
                }

                // Progress is the local elapsed time over 120 seconds, so 60 seconds in gives 0.5,
                // capped at 1.
                _dangerZone.UpdateZone(Mathf.Clamp((Time.time - _gameStartTime) / INITIAL_TIMER_VALUE, 0.0f, 1.0f));
            }
            else if (!_gameOver)
            {
                GameOver();
            }
            
            if (_textTimer)
            {
                // Two digits each for minutes and seconds, so 75 shows as 01:15.
                _textTimer.text = (_timer / 60).ToString("00") + ":" + (_timer % 60).ToString("00");
            }
        }

        private void GameOver()
        {
            _gameOver = true;

            ShowLeaderboard();
            // Time scale 0 freezes physics and scaled time until FinishSession sets it back to 1.
            Time.timeScale = 0.0f;
        }

        public void FinishSession()
        {
            Time.timeScale = 1.0f;

            LobbyManager lobbyManager = FindObjectOfType<LobbyManager>();

            if (lobbyManager)
            {
                lobbyManager.GoBackButton();
            }
        }

        private void ShowLeaderboard()
        {
            if (_leaderboard)
            {
                _leaderboard.SetActive(true);
            }

            string leaders = "";
            csNetworkPlayer[] networkPlayers = FindObjectsOfType<csNetworkPlayer>();
            List<KeyValuePair<string, int>> leaderboard = new List<KeyValuePair<string, int>>();

            foreach (var player in networkPlayers)
            {
                leaderboard.Add(new KeyValuePair<string, int>(player._playerName, player._kills));
            }

            // Sorts by kills, highest first; tied players may come out in either order.
            leaderboard.Sort(delegate (KeyValuePair<string, int> a, KeyValuePair<string, int> b)
            {
                return b.Value.CompareTo(a.Value);
            });

            foreach (var pair in leaderboard)
            {
                // Each line lists kills before the name, such as "5 - " and then the name.
                leaders += pair.Value + " - " + pair.Key + "\n";
            }

            if (_textLeaderboard)
            {
                _textLeaderboard.text = leaders;
            }
        }
    }
}
