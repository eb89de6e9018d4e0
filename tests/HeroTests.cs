/*
 * Drives the hero through a Session, which takes text commands such as press, hold, release, move,
 * look, spawn, wait and status, and checks stats, pose, energy and damage dealt to spawned
 * enemies. Private fields are read and written by name through Scenes.Get and Scenes.Set. Every
 * test begins with Play, which stores the given prefs, presses Play and waits a second, so
 * PlayerController.instance refers to the hero of the freshly loaded level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controllers;
using Managers;
using UnityEngine;
using Weapons;
using Xunit;

public class HeroTests
{
    /// <summary>
    /// prefs alternate a string key and an int value, so an odd count makes prefs[i + 1] throw.
    /// They are written before Play is pressed so the level reads them as it loads.
    /// </summary>
    private static PlayerController Play(out Session s, params object[] prefs)
    {
        s = new Session();
        for (int i = 0; i < prefs.Length; i += 2)
        {
            PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
        }
        s.Execute("press Play");
        s.Execute("wait 1");
        return PlayerController.instance;
    }

    /// <summary>
    /// The new bot is found by its exact spawn position with y = 0. Two spawns on the same x and z
    /// would be ambiguous, and First throws if the bot has already moved.
    /// </summary>
    private static Bot Spawn(Session s, string kind, int x, int z)
    {
        s.Execute("spawn " + kind + " " + x + " " + z);
        return Object.FindObjectsOfType<Bot>().First(b => b.transform.position == new Vector3(x, 0, z));
    }

    /// <summary>
    /// The cast needs the private health field to hold an int.
    /// </summary>
    private static int Hp(Bot b)
    {
        return (int)Scenes.Get(b, "health");
    }

    /// <summary>
    /// Counts the one-shot sounds recorded on the AudioManager's sound source. The damage test uses
    /// it to see which hits played a sound.
    /// </summary>
    private static int Sounds()
    {
        return ((List<float>)Scenes.Get(Scenes.Get(Object.FindObjectOfType<AudioManager>(), "soundSource"), "oneShots")).Count;
    }

    [Fact]
    public void TakesSkinAndUpgrades()
    {
        PlayerController h = Play(out Session s, "selectedItem", 2, "Item2Upgrade0", 3, "Item2Upgrade1", 2, "Item2Upgrade2", 1, "Item2Upgrade3", 4,
            "Item2Upgrade4", 5, "Item2Upgrade5", 6, "Item2Upgrade6", 7, "Item2Upgrade7", 8);
        Assert.Contains("health 160/160 shield 90/90 energy 120/120", s.Execute("status"));
        Assert.Equal("Skin2", ((SkinnedMeshRenderer)Scenes.Get(h, "robotMeshRenderer")).sharedMaterials[1].name);
        string[] fields = { "shootDamage", "kickDamage", "punchDamage", "jumpDamage", "maxSpeed" };
        // The damage fields come back as boxed ints and maxSpeed as a float, so the expected array
        // mixes 13 and 10f to match by type as well as value.
        Assert.Equal(new object[] { 13, 50, 55, 45, 10f }, fields.Select(f => Scenes.Get(h, f)));
    }

    [Fact]
    public void WalksAndLooks()
    {
        PlayerController h = Play(out Session s);
        // One second forward lands z just under 6, and one second sideways below moves x just
        // under 3: strafing is about half the forward speed.
        s.Execute("move 0 1");
        s.Execute("wait 1");
        Assert.InRange(h.transform.position.z, 5.7f, 6f);
        s.Execute("move 1 0");
        s.Execute("wait 1");
        Assert.InRange(h.transform.position.x, 2.8f, 3f);
        s.Execute("move 0 0");
        // A horizontal look turns the hero's body, here to 70° of yaw. Vertical looks turn only
        // the camera's pitch.
        s.Execute("look 50 0");
        Assert.Equal(70f, h.transform.eulerAngles.y, 2);
        var cam = (Transform)Scenes.Get(h, "cameraTransform");
        s.Execute("look 0 100");
        // Pitch stays between −20 and 30. A look of 100 ends at 340, which is −20 in 0–360 terms,
        // and −200 from there stops at the other limit, 30.
        Assert.Equal(340f, cam.localEulerAngles.x, 2);
        s.Execute("look 0 -200");
        Assert.Equal(30f, cam.localEulerAngles.x, 2);
        s.Execute("wait 0.5");
        Transform rig = Object.FindObjectOfType<CameraController>().transform;
        // After half a second the camera rig has caught up with the hero's position and yaw. The
        // radar camera's up vector follows the hero's forward.
        Assert.True(Vector3.Distance(rig.position, h.transform.position) < 0.1f && Mathf.Abs(rig.eulerAngles.y - 70f) < 0.01f);
        Assert.True(Vector3.Distance(Object.FindObjectOfType<RadarCamera>().transform.up, h.transform.forward) < 0.01f);
    }

    [Fact]
    public void JumpCostsEnergyAndLandingHits()
    {
        PlayerController h = Play(out Session s);
        Bot bot = Spawn(s, "soldier", 2, 2);
        // A jump costs 10 energy at once, taking it from 100 to 90.
        s.Execute("press Jump");
        Assert.Equal(90f, h.Energy);
        s.Execute("wait 0.5");
        // The hero is still above 2.5 m half a second in and the soldier is untouched. The 9
        // points of landing damage (100 to 91) arrive only after touchdown.
        Assert.True(h.transform.position.y > 2.5f && Hp(bot) == 100);
        s.Execute("wait 1.5");
        Assert.Equal(91, Hp(bot));
    }

    [Fact]
    public void KickPunchShoot()
    {
        PlayerController h = Play(out Session s);
        // kicked keeps the first soldier so its slide can be checked after bot is reassigned.
        Bot kicked = Spawn(s, "soldier", 0, 1), bot = kicked;
        // The kick lands late: 0.2 s in the soldier is whole, and 1.2 s in it has lost 25 while
        // energy reads 100 again.
        s.Execute("press Kick");
        s.Execute("wait 0.2");
        Assert.Equal(100, Hp(bot));
        s.Execute("wait 1");
        Assert.Equal((75, 100f), (Hp(bot), h.Energy));
        bot = Spawn(s, "soldier", 0, 2);
        // A punch costs 5 energy. 0.4 s later the second soldier has lost 23, and the hero's
        // health and shield are unchanged.
        s.Execute("press Punch");
        Assert.Equal(95f, h.Energy);
        s.Execute("wait 0.4");
        Assert.Equal((77, 100f, 50f), (Hp(bot), h.Health, h.Shield));
        // The kicked and punched soldiers slide on to rest near the crosshair trigger's centre.
        s.Execute("wait 1");
        Assert.InRange(kicked.transform.position.z, 13f, 14.5f);
        // The shot costs 5 energy the moment it is pressed and takes 5 health within 0.6 s.
        bot = Spawn(s, "soldier", 0, 12);
        s.Execute("wait 0.3");
        float energy = h.Energy;
        s.Execute("press Shoot");
        Assert.Equal(energy - 5, h.Energy);
        s.Execute("wait 0.6");
        Assert.Equal(95, Hp(bot));
    }

    [Fact]
    public void MachineGunDrainsHitsHealsAndStopsWhenHidden()
    {
        PlayerController h = Play(out Session s);
        // Health is lowered first so the beam's healing can show. 0.3 s of fire takes the parked
        // truck from 300 to 240, brings health to 85 and costs only a fraction of a point of
        // energy.
        h.Hit(80, Vector3.zero);
        Bot truck = Spawn(s, "parkedTruck", 0, 10);
        GameObject beam = ((Lifesteal)Scenes.Get(h, "machineGun")).particle;
        s.Execute("wait 0.1");
        s.Execute("hold Gun");
        s.Execute("wait 0.3");
        Assert.Equal((240, 85f, true), (Hp(truck), h.Health, beam.activeSelf));
        Assert.InRange(h.Energy, 99.6f, 99.8f);
        // Hiding the gun's ToggleButton stops the beam. The truck loses nothing more, and energy
        // climbs past 100.
        Object.FindObjectOfType<ToggleButton>().gameObject.SetActive(false);
        s.Execute("wait 0.5");
        Assert.Equal((240, false), (Hp(truck), beam.activeSelf));
        Assert.True(h.Energy > 100f);
    }

    [Fact]
    public void CrosshairOnNearestAndShotsAimAtIt()
    {
        PlayerController h = Play(out Session s);
        Bot near = Spawn(s, "parkedTruck", 5, 9);
        Bot far = Spawn(s, "parkedTruck", 0, 22);
        s.Execute("wait 0.1");
        // The trigger picks the nearer truck, √(5² + 9²) ≈ 10.3 m away, over the one 22 m ahead.
        // The UI marker sits on that truck's centre in screen space.
        Assert.Same(near.transform, ((CrosshairTrigger)Scenes.Get(h, "crosshairTrigger")).GetTarget());
        var mark = (GameObject)Scenes.Get(UiManager.Instance, "crosshair");
        Assert.True(mark.activeSelf && Vector3.Distance(mark.transform.position, Camera.main.WorldToScreenPoint(near.GetCenter())) < 1f);
        s.Execute("press Shoot");
        s.Execute("wait 1");
        // Only the targeted truck loses 5 of its 300 health.
        Assert.Equal((295, 300), (Hp(near), Hp(far)));
        // A helicopter's body hovers 6 m above its pivot; the held gun aims at the body.
        near.transform.position = far.transform.position = new Vector3(0, 0, 200);
        // With both trucks 200 m away, the helicopter is the only target left. Four seconds of
        // held fire kill it.
        Bot helicopter = Spawn(s, "helicopter", 0, 12);
        s.Execute("hold Gun");
        s.Execute("wait 4");
        Assert.True(helicopter.IsDead);
    }

    [Fact]
    public void DragonFlies()
    {
        PlayerController h = Play(out Session s);
        s.Execute("press Transform");
        s.Execute("wait 2");
        Transform d = ((GameObject)Scenes.Get(h, "helicopter")).transform;
        Assert.Equal(PlayerController.State.Flying, h.CurrentState);
        // While flying, the walking buttons are gone, so pressing Kick answers with an error line.
        Assert.StartsWith("no active button", s.Execute("press Kick"));
        s.Execute("hold Up");
        s.Execute("wait 1");
        Assert.Equal(7.9f, d.position.y, 1);
        s.Execute("release Up");
        s.Execute("move 1 1");
        s.Execute("wait 1");
        Assert.True(d.eulerAngles.y > 29f && Mathf.Abs(d.eulerAngles.z - 350f) < 0.01f && d.position.z > 8f && Vector3.Distance(h.transform.position, d.position) < 0.5f);
        s.Execute("move 0 0");
        s.Execute("hold Down");
        s.Execute("wait 0.5");
        // Half a second of Down drops the dragon by about 3 m.
        Assert.Equal(4.9f, d.position.y, 1);
        s.Execute("release Down");
        s.Execute("hold Up");
        s.Execute("wait 20");
        // Twenty seconds of Up top out between 100 and 100.2 m, so the climb stops near 100.
        Assert.InRange(d.position.y, 100f, 100.2f);
        s.Execute("release Up");
        s.Execute("press Transform");
        s.Execute("wait 2");
        Assert.Equal((PlayerController.State.Walking, false), (h.CurrentState, d.gameObject.activeSelf));
    }

    [Fact]
    public void DragonGunFiresWhileHeldAndFireLaunches()
    {
        PlayerController h = Play(out Session s);
        Bot truck = Spawn(s, "parkedTruck", 0, 16);
        s.Execute("press Transform");
        s.Execute("wait 2");
        // Half a second of DragonGun takes 100 from the 300-health truck. Fire then costs 10
        // energy at once and leaves at least one rocket unparented.
        s.Execute("hold DragonGun");
        s.Execute("wait 0.5");
        s.Execute("release DragonGun");
        Assert.Equal(200, Hp(truck));
        Assert.InRange(h.Energy, 99.4f, 99.6f);
        s.Execute("press Fire");
        Assert.InRange(h.Energy, 89.4f, 89.6f);
        s.Execute("wait 0.3");
        Assert.Contains(Object.FindObjectsOfType<Rocket>(), r => r.transform.parent == null);
        s.Execute("wait 2");
        Assert.True(Hp(truck) < 200);
    }

    [Fact]
    public void DamageGoesToShieldThenHealth()
    {
        PlayerController h = Play(out Session s, "Item0Upgrade0", 1);
        h.Hit(30, Vector3.zero);
        // Upgrade 0 at level 1 gives 120 health. The shield starts at 50, so the 30-point hit
        // leaves it at 20 and health untouched.
        Assert.Equal((120f, 20f, 0), (h.Health, h.Shield, Sounds()));
        h.Hit(10, Vector3.zero);
        Assert.Equal((120f, 10f, 1), (h.Health, h.Shield, Sounds()));
        h.Hit(40, Vector3.zero);
        h.Hit(55, Vector3.zero);
        // The 40-point hit spends the last 10 of shield and takes 30 from health, leaving 90. The
        // 55-point hit then leaves 35, and neither adds a sound.
        Assert.Equal((35f, 0f, 1), (h.Health, h.Shield, Sounds()));
        // Crosses a quarter of 120: the low-health warning.
        h.Hit(10, Vector3.zero);
        Assert.Equal((25f, 2), (h.Health, Sounds()));
        string status = s.Execute("status");
        Assert.Contains("HealthChange=-10", status);
        // Bars are fractions rounded to two decimals: 25/120 ≈ 0.208 shows as 0.21, and an empty
        // shield shows as 0.00.
        Assert.Contains("HealthBar=0.21 | ShieldBar=0.00", status);
    }

    [Fact]
    public void DeathOnFootEndsTheLevel()
    {
        PlayerController h = Play(out Session s);
        // A hit far beyond health and shield kills the hero on foot. A second later the death
        // camera is main, all materials are burned and a burn effect is a child of the hero. The
        // lose panel, the stopped time and the logged loss come only by 3.5 s.
        h.Hit(200, Vector3.zero);
        s.Execute("wait 1");
        Assert.Equal("DeathCamera", Camera.main.name);
        Assert.All(((SkinnedMeshRenderer)Scenes.Get(h, "robotMeshRenderer")).sharedMaterials, m => Assert.Equal("Burned", m.name));
        Assert.Contains(Enumerable.Range(0, h.transform.childCount), i => h.transform.GetChild(i).name.StartsWith("burn"));
        Assert.DoesNotContain("LosePanel", s.Execute("status"));
        s.Execute("wait 2.5");
        Assert.Contains("panels: LosePanel", s.Execute("status"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Lose Level 1", LANRIDORFlurry.Instance.Events);
        Assert.Contains("show lose", GBNHZshow.Records);
    }

    [Fact]
    public void PickupCubesRestoreBySheet()
    {
        PlayerController h = Play(out Session s, "Item0Upgrade0", 1);
        var points = new[] { new Vector3(12, 1.5f, 3), new Vector3(-12, 1.5f, -3), new Vector3(0, 1.5f, -12) };
        Assert.Equal(points, Object.FindObjectsOfType<Cube>().Select(c => c.transform.position));
        h.Hit(110, Vector3.zero);
        // The 110-point hit empties the 50 shield and leaves 60 of 120 health. Energy is forced
        // down to 20 so its refill can show.
        Scenes.Set(h, "energy", 20f);
        s.Execute("spawn hpCube 0 3");
        s.Execute("spawn shieldCube 0 6");
        s.Execute("spawn energyCube 0 9");
        s.Execute("move 0 1");
        // Two seconds of walking cross the cubes at z = 3, 6 and 9. Health ends at 60 + 36 = 96
        // and shield at 0 + 15 = 15.
        s.Execute("wait 2");
        // Row 9 of the enemies sheet: 30% of health, 30% of shield, 50% of energy.
        Assert.Equal((96f, 15f, 3), (h.Health, h.Shield, Object.FindObjectsOfType<Cube>().Length));
        Assert.InRange(h.Energy, 71.9f, 72.1f);
    }

    [Fact]
    public void EnergyRegenerates()
    {
        PlayerController h = Play(out Session s, "Item0Upgrade2", 1);
        s.Execute("press Jump");
        // With energy upgrade 2 at level 1, the jump leaves 110. Energy is near 116 five seconds
        // later and holds at 120, the cap, after fifteen.
        Assert.Equal(110f, h.Energy);
        s.Execute("wait 5");
        Assert.InRange(h.Energy, 115.9f, 116.1f);
        s.Execute("wait 10");
        Assert.InRange(h.Energy, 120f, 120.03f);
    }

    [Fact]
    public void EnergyAirAndAngleRules()
    {
        PlayerController h = Play(out Session s);
        // At 4 energy, Shoot, Punch and Jump are all refused. Energy only regenerates, the hero
        // stays at standing height 1.9 and no animation starts.
        Scenes.Set(h, "energy", 4f);
        foreach (string button in new[] { "Shoot", "Punch", "Jump" })
        {
            s.Execute("press " + button);
        }
        s.Execute("wait 0.5");
        Assert.InRange(h.Energy, 4.4f, 4.6f);
        Assert.Equal(1.9f, h.transform.position.y, 2);
        Assert.False((bool)Scenes.Get(h, "isAnimating"));
        s.Execute("wait 6");
        s.Execute("press Jump");
        s.Execute("wait 0.3");
        // Transform is pressed 0.3 s into a jump, and the hero is still walking 2 s later, so
        // transforming in the air is refused.
        s.Execute("press Transform");
        s.Execute("wait 2");
        Assert.Equal(PlayerController.State.Walking, h.CurrentState);
        MethodInfo clamp = typeof(PlayerController).GetMethod("ClampAngle", BindingFlags.Instance | BindingFlags.NonPublic);
        float[] angles = { 350f, 10f, 300f, 90f, -30f, 370f };
        // Angles are compared as signed values around 0. 300 (−60) and −30 clamp to −20, returned
        // as 340; 90 clamps to 30; 370 wraps to 10; 350 and 10 are already in range.
        Assert.Equal(new[] { 350f, 10f, 340f, 30f, 340f, 10f }, angles.Select(a => (float)clamp.Invoke(h, new object[] { a, -20f, 30f })));
    }
}
