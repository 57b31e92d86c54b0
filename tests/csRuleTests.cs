/*
 * Pins down the rules under the gameplay with the same arena, input and clock helpers: the ammo
 * cap, air control, when a jump is allowed, whom projectiles may hurt, where respawns land as the
 * danger zone closes, the zone's margin and its borderless case, and what csNetworkPlayer's
 * serialization writes for a full update versus a dirty-only one. Several tests call TryJump, Die,
 * SetOwner or OnSerialize directly instead of going through input.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using Prototype.NetworkLobby;
using PelnoNor.Example;
using Xunit;
using static PelnoNor.Tests.csTestArena;

namespace PelnoNor.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the gameplay rests on.
    /// </summary>
    public class csRuleTests
    {
        [Fact]
        public void AmmoLimitsTheShots()
        {
            csCharacter ann = New()._characters[0];

            // With the weapon's ammo set to 2, a second of held fire, which would otherwise give 4
            // or 5 shots, yields just 2.
            Engine.Wire(Engine.Read<csWeapon>(ann, "_currentWeapon"), "_ammoCount", 2);
            CrossPlatformInputManager.mousePosition = new Vector3(400.0f, 600.0f, 0.0f);
            CrossPlatformInputManager.SetButtonDown("Fire1");
            Engine.Advance(1.0f);
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<csProjectile>().Length);
        }

        [Fact]
        public void AirMovementPushesAt40AndPullsAlongGravity()
        {
            csCharacter ann = New()._characters[0];

            CrossPlatformInputManager.SetAxis("Horizontal", 1.0f);
            Engine.Advance(0.1f);
            // Placing her at y = 10 with zero velocity puts her in the air; one step then adds 0.8
            // sideways, half the 1.6 a grounded step gives, and 1.6 downward from gravity.
            ann.transform.position = new Vector3(-60.0f, 10.0f, 0.0f);
            ann.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            FixedSteps(1);
            Assert.Equal(0.8f, Velocity(ann).x, 3);
            Assert.Equal(-1.6f, Velocity(ann).y, 3);
        }

        [Fact]
        public void JumpNeedsGroundOrAPushIntoAWallAndWaitsAFifthOfASecond()
        {
            csCharacter ann = New()._characters[0];
            var body = ann.GetComponent<Rigidbody2D>();

            Engine.Advance(0.5f);
            // A grounded jump sets upward speed to 24; a second request right after, on the ground
            // with velocity cleared, is ignored because a fifth of a second has not passed.
            ann.TryJump(new csInputState(0.0f, 0.0f, true, false));
            FixedSteps(1);
            Assert.Equal(24.0f, body.velocity.y, 3);
            ann.transform.position = new Vector3(-60.0f, 0.5f, 0.0f);
            body.velocity = Vector2.zero;
            ann.TryJump(new csInputState(0.0f, 0.0f, true, false));
            FixedSteps(1);
            Assert.Equal(0.0f, body.velocity.y);

            // After the wait, at the left wall in mid-air, neither neutral input nor pushing away
            // (+1) jumps, so she keeps falling; only pushing into the wall (-1) jumps, throwing
            // her right faster than 20.
            Engine.Advance(1.0f);
            ann.transform.position = new Vector3(-69.0f, 3.0f, 0.0f);
            body.velocity = Vector2.zero;
            ann.TryJump(new csInputState(0.0f, 0.0f, true, false));
            ann.TryJump(new csInputState(1.0f, 0.0f, true, false));
            FixedSteps(1);
            Assert.True(body.velocity.y < 0.0f);

            ann.TryJump(new csInputState(-1.0f, 0.0f, true, false));
            FixedSteps(1);
            Assert.True(body.velocity.x > 20.0f);
        }

        [Fact]
        public void ProjectilesNeverHurtTheirShooterAndKillOnlyWhileTheServerRuns()
        {
            csArena arena = New();
            csCharacter ann = arena._characters[0], bob = arena._characters[1];
            var prefab = Engine.Read<csProjectile>(Engine.Read<csWeapon>(ann, "_currentWeapon"), "_prefabProjectile");

            Engine.Advance(0.5f);
            // A projectile spawned inside its own shooter leaves Ann alive and is gone within 0.1
            // s.
            UnityEngine.Object.Instantiate(prefab, ann.transform.position, Quaternion.identity).SetOwner(ann);
            Engine.Advance(0.1f);
            Assert.True(Alive(ann));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<csProjectile>());

            // With the host stopped, a projectile on Bob, plus Bob's synced position placed on the
            // spikes at x = 20, kills nobody, counts no kill and logs no CmdDie.
            UnityEngine.Object.FindObjectOfType<LobbyManager>().StopHost();
            UnityEngine.Object.Instantiate(prefab, bob.transform.position, Quaternion.identity).SetOwner(ann);
            Network(bob)._playerPosition = new Vector3(20.0f, 0.5f, 0.0f);
            string log = Logged(() => Engine.Advance(1.0f));
            Assert.True(Alive(bob));
            Assert.Equal(0, Network(ann)._kills);
            Assert.DoesNotContain("CmdDie", log);
        }

        [Fact]
        public void RespawnIsNeverAtAStartPositionInsideTheDangerZone()
        {
            csCharacter bob = New()._characters[1];

            // After 100 s the walls have closed in, and each of four deaths respawns Bob at x = 0.
            Engine.Advance(100.0f);

            for (int i = 0; i < 4; i++)
            {
                Network(bob).CallCmdUpdatePlayerPosition(new Vector3(10.0f, 0.5f, 0.0f));
                Engine.Advance(0.2f);
                bob.Die();
                Engine.Advance(2.2f);
                Assert.Equal(0.0f, bob.GetPosition().x);
                Engine.Advance(0.5f);
            }

            // Once every start position is at x = 50, inside the zone, the respawn still uses one
            // of them.
            foreach (NetworkStartPosition start in UnityEngine.Object.FindObjectsOfType<NetworkStartPosition>())
            {
                start.transform.position = new Vector3(50.0f, 0.5f, 0.0f);
            }

            bob.Die();
            Engine.Advance(2.7f);
            Assert.True(Alive(bob));
            Assert.Equal(50.0f, bob.GetPosition().x);
        }

        [Fact]
        public void DangerZoneKeepsAOneUnitMarginAndAMissingBorderNeverCounts()
        {
            csDangerZone zone = New()._dangerZone;

            // At session start the borders are at ±100: points 1.5 units inside count as danger,
            // points 2.5 units inside do not.
            Assert.True(zone.WillBeInDangerZone(new Vector3(-98.5f, 0.0f, 0.0f)));
            Assert.False(zone.WillBeInDangerZone(new Vector3(-97.5f, 0.0f, 0.0f)));
            Assert.False(zone.WillBeInDangerZone(new Vector3(97.5f, 0.0f, 0.0f)));
            Assert.True(zone.WillBeInDangerZone(new Vector3(98.5f, 0.0f, 0.0f)));

            // A zone with no left or right border reports nothing as dangerous, even at ±1000.
            csDangerZone borderless = new GameObject("Borderless").AddComponent<csDangerZone>();
            Assert.False(borderless.WillBeInDangerZone(new Vector3(-1000.0f, 0.0f, 0.0f)));
            Assert.False(borderless.WillBeInDangerZone(new Vector3(1000.0f, 0.0f, 0.0f)));
        }

        [Fact]
        public void SerializationCarriesAllSevenValuesOrOnlyTheDirtyOnes()
        {
            csArena arena = New();
            csNetworkPlayer ann = Network(arena._characters[0]), bob = Network(arena._characters[1]);
            ann.CallCmdUpdatePlayerPosition(new Vector3(1.0f, 2.0f, 3.0f));
            ann.CallCmdUpdatePlayerRotation(Quaternion.Euler(0.0f, 0.0f, 90.0f));
            ann.CallCmdSetWeaponRotation(Quaternion.Euler(0.0f, 0.0f, 45.0f));
            ann.AddKill();
            ann.CmdDie();

            // With the initial-state flag all seven values are written, and reading them into Bob
            // makes every one equal to Ann's.
            var all = new NetworkWriter();
            Assert.True(ann.OnSerialize(all, true));
            bob.OnDeserialize(new NetworkReader(all.ToArray()), true);
            Assert.Equal((ann._playerName, ann._playerColor, ann._playerPosition, ann._playerRotation, ann._weaponRotation, ann._kills, ann._deaths),
                (bob._playerName, bob._playerColor, bob._playerPosition, bob._playerRotation, bob._weaponRotation, bob._kills, bob._deaths));

            // Without the flag, a fresh player with nothing changed writes nothing and returns
            // false; after a name change and a kill it returns true.
            csNetworkPlayer fresh = new GameObject("Fresh").AddComponent<csNetworkPlayer>();
            var none = new NetworkWriter();
            Assert.False(fresh.OnSerialize(none, false));
            fresh.SetPlayerName("Cy");
            fresh.AddKill();
            var dirty = new NetworkWriter();
            Assert.True(fresh.OnSerialize(dirty, false));
            // Reading the empty update changes nothing, and the dirty one carries only name and
            // kills, so Bob keeps the deaths and position he took from Ann.
            bob.OnDeserialize(new NetworkReader(none.ToArray()), false);
            bob.OnDeserialize(new NetworkReader(dirty.ToArray()), false);
            Assert.Equal(("Cy", 1, 1, ann._playerPosition), (bob._playerName, bob._kills, bob._deaths, bob._playerPosition));
        }
    }
}
