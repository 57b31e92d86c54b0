/*
 * Plays the example arena frame by frame through Engine.Advance and FixedSteps, drives it with
 * CrossPlatformInputManager axes, buttons and mouse position or Input key presses, and checks
 * rigidbodies, transforms, synced network fields and text. Every test builds a fresh arena with
 * New, where character 0 is Ann and character 1 is Bob, and reads private fields through
 * Engine.Read. Input and time are static and shared between tests, and the assembly turns parallel
 * test runs off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using TMPro;
using PelnoNor.Example;
using Xunit;
using static PelnoNor.Tests.csTestArena;

namespace PelnoNor.Tests
{
    /// <summary>
    /// One test for each thing the game does, played through the example's arena as the program builds it.
    /// </summary>
    public class csGameplayTests
    {
        [Fact]
        public void RunPushesAlongGravitysRightClampsAndTurnsTheSoldier()
        {
            csCharacter ann = New()._characters[0];
            Transform soldier = Engine.Read<Transform>(ann, "_spriteSoldier");
            Animator animator = Engine.Read<Animator>(ann, "_spriteSoldierAnimator");

            CrossPlatformInputManager.SetAxis("Horizontal", 1.0f);
            // One frame is advanced first so the axis is read before FixedSteps counts exactly one
            // physics step, which must give 1.6 units of horizontal speed.
            Engine.Advance(Engine.FRAME_TIME);
            FixedSteps(1);
            Assert.Equal(1.6f, Velocity(ann).x, 3);
            // After a further second of held input the speed reads 21.6, which the test takes as
            // the clamp; facing right keeps the soldier at yaw 0 and the animator at full speed.
            Engine.Advance(1.0f);
            Assert.Equal(21.6f, Velocity(ann).x, 3);
            Assert.Equal(0.0f, soldier.localEulerAngles.y, 3);
            Assert.Equal(1.0f, animator.speed);

            // Releasing the axis stops horizontal motion within two physics steps and freezes the
            // animator at speed 0.
            CrossPlatformInputManager.SetAxis("Horizontal", 0.0f);
            FixedSteps(2);
            Assert.Equal(0.0f, Velocity(ann).x);
            Assert.Equal(0.0f, animator.speed);

            // Half a second of running right and then reversing: two steps later the velocity is
            // already between -3.3 and -1.5, and the soldier is turned to yaw 180 to face left.
            CrossPlatformInputManager.SetAxis("Horizontal", 1.0f);
            Engine.Advance(0.5f);
            CrossPlatformInputManager.SetAxis("Horizontal", -1.0f);
            FixedSteps(2);
            Assert.InRange(Velocity(ann).x, -3.3f, -1.5f);
            Assert.Equal(180.0f, soldier.localEulerAngles.y, 3);
        }

        [Fact]
        public void JumpLeavesTheGroundAndWallJumpPushesAwayFromTheWall()
        {
            csCharacter ann = New()._characters[0];

            // Half a second lets Ann settle on the ground before jumping; 0.1 s after the press
            // she is above y = 1 and still rising.
            Engine.Advance(0.5f);
            CrossPlatformInputManager.SetButtonDown("Jump");
            Engine.Advance(0.1f);
            CrossPlatformInputManager.SetButtonUp("Jump");
            Assert.True(ann.GetPosition().y > 1.0f && Velocity(ann).y > 0.0f);

            // Holding left for two seconds leaves her against the left wall at exactly (-69, 0.5).
            CrossPlatformInputManager.SetAxis("Horizontal", -1.0f);
            Engine.Advance(2.0f);
            Assert.Equal(new Vector2(-69.0f, 0.5f), ann.GetPosition());

            // Jumping there, with left still held into the wall, pushes her right faster than 20
            // units per second and off the wall within one physics step.
            CrossPlatformInputManager.SetButtonDown("Jump");
            Engine.Advance(Engine.FRAME_TIME);
            FixedSteps(1);
            Assert.True(Velocity(ann).x > 20.0f && ann.GetPosition().x > -69.0f);
        }

        [Fact]
        public void QAndETurnGravityAndTheCharacterFollows()
        {
            csCharacter ann = New()._characters[0];

            // Q turns gravity to point left; within half a second the character's up axis points
            // the other way, to +x, and 0.2 s later she is falling toward -x.
            Engine.Advance(0.5f);
            Input.PressKey(KeyCode.Q);
            Engine.Advance(0.5f);
            Assert.Equal(new Vector2(-1.0f, 0.0f), ann.GetGravityVector());
            Assert.True(ann.transform.up.x > 0.99f);
            Engine.Advance(0.2f);
            Assert.True(Velocity(ann).x < 0.0f);

            // Each E press needs its own frame to be read; two presses starting from (-1, 0) end
            // at (1, 0), half a turn away.
            Input.PressKey(KeyCode.E);
            Engine.Advance(Engine.FRAME_TIME);
            Input.PressKey(KeyCode.E);
            Engine.Advance(Engine.FRAME_TIME);
            Assert.Equal(new Vector2(1.0f, 0.0f), ann.GetGravityVector());
        }

        [Fact]
        public void MouseAimsTheWeaponAndFireShootsFiveTimesASecondAtMost()
        {
            csCharacter ann = New()._characters[0];
            var weapon = Engine.Read<csWeapon>(ann, "_currentWeapon");

            // With the cursor at (400, 600), the weapon's right axis and the synced weapon
            // rotation sent to other copies both point straight up.
            CrossPlatformInputManager.mousePosition = new Vector3(400.0f, 600.0f, 0.0f);
            Engine.Advance(0.1f);
            Assert.True(weapon.transform.right.y > 0.999f);
            Assert.True((Network(ann)._weaponRotation * Vector3.right).y > 0.999f);

            // A second of held fire yields 4 or 5 projectiles, depending on how frames line up
            // with the fire interval; each is owned by Ann and stays at x = -60 because it flies
            // straight up.
            CrossPlatformInputManager.SetButtonDown("Fire1");
            Engine.Advance(1.0f);
            csProjectile[] projectiles = UnityEngine.Object.FindObjectsOfType<csProjectile>();
            Assert.InRange(projectiles.Length, 4, 5);
            Assert.All(projectiles, _projectile => Assert.Same(ann, Engine.Read<csCharacter>(_projectile, "_owner")));
            Assert.All(projectiles, _projectile => Assert.Equal(-60.0f, _projectile.transform.position.x, 3));
        }

        [Fact]
        public void ProjectileFliesAt70KillsAnotherAndIsGoneAfterFiveSeconds()
        {
            csArena arena = New();
            csCharacter ann = arena._characters[0], bob = arena._characters[1];

            // A cursor at (700, 300) aims level to the right, toward Bob, so the shot moves at
            // (70, 0).
            CrossPlatformInputManager.mousePosition = new Vector3(700.0f, 300.0f, 0.0f);
            Engine.Advance(0.5f);
            FireOnce();
            Engine.Advance(Engine.FRAME_TIME);
            csProjectile shot = UnityEngine.Object.FindObjectOfType<csProjectile>();
            Assert.Equal(70.0f, shot.GetComponent<Rigidbody2D>().velocity.x, 3);
            Assert.Equal(0.0f, shot.GetComponent<Rigidbody2D>().velocity.y, 3);
            // Within a second the shot has hit Bob and been destroyed, which makes Unity's bool
            // conversion of it false, and the kill and the death are counted on both players'
            // network records.
            Engine.Advance(1.0f);
            Assert.False(shot);
            Assert.False(Alive(bob));
            Assert.Equal(1, Network(ann)._kills);
            Assert.Equal(1, Network(bob)._deaths);

            // The second shot goes straight up and hits nothing: it is still the only projectile
            // 4.8 s later and gone 0.3 s after that, so its lifetime ends between those times.
            CrossPlatformInputManager.mousePosition = new Vector3(400.0f, 600.0f, 0.0f);
            Engine.Advance(0.1f);
            FireOnce();
            Engine.Advance(4.8f);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<csProjectile>());
            Engine.Advance(0.3f);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<csProjectile>());
        }

        /// <summary>
        /// Presses and releases fire across a single frame so the button is held for just that
        /// frame.
        /// </summary>
        private static void FireOnce()
        {
            CrossPlatformInputManager.SetButtonDown("Fire1");
            Engine.Advance(Engine.FRAME_TIME);
            CrossPlatformInputManager.SetButtonUp("Fire1");
        }

        [Fact]
        public void SpikesKillARemotePlayerWalkingIntoThem()
        {
            csCharacter bob = New()._characters[1];

            // Bob is remote, so he is moved by sending his position through the command call; at x
            // = 20 the spikes kill him within a second and one death is recorded.
            Network(bob).CallCmdUpdatePlayerPosition(new Vector3(20.0f, 0.5f, 0.0f));
            Engine.Advance(1.0f);
            Assert.False(Alive(bob));
            Assert.Equal(1, Network(bob)._deaths);
        }

        [Fact]
        public void DeathHidesTheCharacterAndRespawnBringsItBackAtAStartPosition()
        {
            csCharacter ann = New()._characters[0];
            var body = ann.GetComponent<Rigidbody2D>();

            Engine.Advance(0.5f);
            // Die is called directly: it counts a death, hides the visuals, disables the collider,
            // makes the body static and leaves a Blood clone in the scene.
            ann.Die();
            Assert.Equal(1, Network(ann)._deaths);
            Assert.False(Engine.Read<GameObject>(ann, "_visuals").activeSelf);
            Assert.False(ann.GetComponent<BoxCollider2D>().enabled);
            Assert.Equal(RigidbodyType2D.Static, body.bodyType);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), _transform => _transform.name == "Blood(Clone)");

            // By 2.2 s Ann has been placed at one of the arena's start x values and a
            // RespawnEffect clone exists, yet she is not alive until about 0.5 s later, when
            // visuals, collider and a dynamic body return.
            Engine.Advance(2.2f);
            Assert.Contains(ann.GetPosition().x, csArena.START_X);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), _transform => _transform.name == "RespawnEffect(Clone)");
            Assert.False(Alive(ann));

            Engine.Advance(0.5f);
            Assert.True(Alive(ann));
            Assert.True(Engine.Read<GameObject>(ann, "_visuals").activeSelf);
            Assert.True(ann.GetComponent<BoxCollider2D>().enabled);
            Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        }

        [Fact]
        public void DangerWallsCloseFrom100To10OverTheSession()
        {
            csArena arena = New();
            Transform left = Engine.Read<Transform>(arena._dangerZone, "_left");
            Transform right = Engine.Read<Transform>(arena._dangerZone, "_right");

            // The asserted points fit a linear close from ±100 to ±10 over 120 s, 0.75 units per
            // second: at 60 s each wall is at 100 − 45 = 55, and by 121 s both are at 10.
            Engine.Advance(60.0f);
            Assert.Equal(-55.0f, left.position.x, 0);
            Assert.Equal(55.0f, right.position.x, 0);
            Engine.Advance(61.0f);
            Assert.Equal(-10.0f, left.position.x, 1);
            Assert.Equal(10.0f, right.position.x, 1);
        }

        [Fact]
        public void TimerCountsDownWithTheCounterSoundAndEndsOnTheLeaderboard()
        {
            csArena arena = New();

            // One kill makes Bob lead the leaderboard, which lists kills then name, highest first.
            Network(arena._characters[1]).AddKill();
            Engine.Advance(21.5f);
            Assert.Equal("01:39", arena._textTimer.text);

            // Console output is captured over the rest of the session; the counter sound line must
            // appear exactly 10 times before the timer shows 00:00 and the leaderboard opens.
            string log = Logged(() => Engine.Advance(105.0f));
            Assert.Equal(10, log.Split('\n').Count(_line => _line.Trim() == "Counter sound played"));
            Assert.Equal("00:00", arena._textTimer.text);
            Assert.True(arena._leaderboard.activeSelf);
            Assert.Equal("1 - Bob\n0 - Ann\n", arena._textLeaderboard.text);

            // Once the timer ends, time stops, so Time.time no longer moves.
            float stopped = Time.time;
            Engine.Advance(1.0f);
            Assert.Equal(stopped, Time.time);
        }

        [Fact]
        public void FinishSessionRunsTimeAgainAndGoesBackToTheLobby()
        {
            csArena arena = New();

            // Setting the private timer to 1 ends the session within 1.1 s, which stops time
            // through a time scale of 0.
            Engine.Wire(arena._session, "_timer", 1);
            Engine.Advance(1.1f);
            Assert.Equal(0.0f, Time.timeScale);

            // FinishSession restores the time scale and shuts down both server and client.
            arena._session.FinishSession();
            Assert.Equal(1.0f, Time.timeScale);
            Assert.False(NetworkServer.active || NetworkClient.active);
        }

        [Fact]
        public void LobbyNameAndColourReachTheNameTagAndTheSprite()
        {
            csArena arena = New();

            // After one frame the name tag shows the lobby name with kills/deaths, "Bob (1/0)",
            // and the sprite takes Bob's lobby colour, blue.
            csNetworkPlayer bob = Network(arena._characters[1]);
            bob.AddKill();
            Engine.Advance(Engine.FRAME_TIME);
            Assert.Equal("Bob (1/0)", Engine.Read<TextMeshPro>(bob, "_textName").text);
            Assert.Equal(new Color(0.0f, 0.0f, 1.0f), Engine.Read<SpriteRenderer>(bob, "_graphics").color);
        }

        [Fact]
        public void OwnerSendsItsPositionAndOtherCopiesEaseTowardTheSyncedOne()
        {
            csArena arena = New();
            csCharacter ann = arena._characters[0], bob = arena._characters[1];

            // Ann is owned locally: her synced position follows her real one, trailing it by at
            // most 0.5 units after half a second of running right.
            CrossPlatformInputManager.SetAxis("Horizontal", 1.0f);
            Engine.Advance(0.5f);
            Assert.True(Network(ann)._playerPosition.x > -59.0f);
            Assert.InRange(ann.GetPosition().x - Network(ann)._playerPosition.x, 0.0f, 0.5f);

            // Bob is remote: his body is kinematic, and one physics step after his synced position
            // becomes x = 10 he has reached only x = 2, easing toward it rather than jumping
            // there.
            Network(bob).CallCmdUpdatePlayerPosition(new Vector3(10.0f, 0.5f, 0.0f));
            FixedSteps(1);
            Assert.Equal(RigidbodyType2D.Kinematic, bob.GetComponent<Rigidbody2D>().bodyType);
            Assert.Equal(2.0f, bob.GetPosition().x, 2);
        }

        [Fact]
        public void LocalCameraFollowsTenUnitsBackAndTheCursorHotspotIsCentred()
        {
            csCharacter ann = New()._characters[0];

            // After one frame the main camera is parented to Ann at local z = -10, and the cursor
            // uses the player's texture with hotspot (16, 16).
            Engine.Advance(Engine.FRAME_TIME);
            Assert.Same(ann.transform, Camera.main.transform.parent);
            Assert.Equal(-10.0f, Camera.main.transform.localPosition.z);
            Assert.Same(Engine.Read<Texture2D>(ann.GetPlayer(), "_cursor"), Cursor.texture);
            Assert.Equal(new Vector2(16.0f, 16.0f), Cursor.hotspot);
        }

        [Fact]
        public void NetworkSpawnGivesTheObjectANewNetId()
        {
            csCharacter ann = New()._characters[0];
            var spawned = new GameObject("Spawned").AddComponent<NetworkIdentity>();

            // NetworkSpawn gives the new object a netId greater than Ann's own.
            ann.NetworkSpawn(spawned.gameObject);
            Assert.True(spawned.netId.Value > ann.GetComponent<NetworkIdentity>().netId.Value);
        }
    }
}
