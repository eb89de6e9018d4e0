/*
 * Integration tests that drive one shared game world in two ways: through a Session's text
 * commands such as press, wait, spawn, move, hold, look and status, and through direct Host frame
 * stepping. After letting time pass, they check world state: hero health plus shield, money,
 * wanted percents, and which objects still exist. Most tests begin with Play and place prefabs
 * with Put. Private fields are read and written by name through Scenes.Get and Scenes.Set. Checks
 * written as "x == null" rely on Unity's overloaded equality, which reports a destroyed Object as
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Managers;
using UnityEngine;
using UnityEngine.AI;
using Weapons;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Read afresh on each use, so it always refers to the player of the current world.
    /// </summary>
    private static PlayerController Hero => PlayerController.instance;

    /// <summary>
    /// Gives each test the same start, with Play pressed and one second run; the session is
    /// returned for the commands that follow.
    /// </summary>
    private static Session Play()
    {
        var s = new Session();
        s.Execute("press Play");
        s.Execute("wait 1");
        return s;
    }

    /// <summary>
    /// Places the named prefab on the ground plane (y = 0) with no rotation and returns the
    /// requested component from the new instance.
    /// </summary>
    private static T Put<T>(string prefab, float x, float z)
    {
        return Object.Instantiate(Scenes.Prefabs[prefab], new Vector3(x, 0, z), Quaternion.identity).GetComponent<T>();
    }

    /// <summary>
    /// The cast assumes the private field holds an int; the tests read it as progress toward the
    /// next wanted level.
    /// </summary>
    private static int Percents() => (int)Scenes.Get(WantedLevelManager.instance, "percentsForRaiseLevel");

    /// <summary>
    /// The tests treat 150 as the untouched total, so any drop below it means the hero was hurt.
    /// </summary>
    private static float Hp() => Hero.Health + Hero.Shield;

    /// <summary>
    /// Reads a target's private health; the tests' props start at 50.
    /// </summary>
    private static int Health(Object o) => (int)Scenes.Get(o, "health");

    /// <summary>
    /// The first 10 is the radius and the second scales the push, as the falloff test shows: a 0.75
    /// factor gives a speed of 7.5. The mask leaves out the three trigger-style layers.
    /// </summary>
    private static void Blast(Vector3 at, float damage, bool forEnemyOnly = false)
    {
        Explosion.Explode(Scenes.Prefabs["explosion"], at, 10, damage, 10, ~LayerMask.GetMask("Triggers", "Ignore Raycast", "PlayerCarTrigger"), forEnemyOnly);
    }

    [Fact]
    public void PedestriansWalkDiePayAndRaiseWanted()
    {
        var s = Play();
        var walker = Object.FindObjectOfType<HumanController>();
        Vector3 from = walker.transform.position;
        s.Execute("wait 1");
        // A pedestrian is expected to cover more than 1.5 m in its first second.
        Assert.True(Vector3.Distance(from, walker.transform.position) > 1.5f);
        s.Execute("spawn pedestrian 0 6");
        var victim = Object.FindObjectsOfType<HumanController>().Single(h => h.name == "pedestrian(Clone)");
        s.Execute("press Shoot");
        s.Execute("wait 1");
        // One shot kills the pedestrian spawned 6 m ahead; the kill pays between 5 and 19 and adds
        // 20 wanted percents.
        Assert.True(victim.IsDead);
        Assert.InRange(GameManager.Money, 5, 19);
        Assert.Equal(20, Percents());
    }

    [Fact]
    public void ScaredPedestrianTurnsBackAndRuns()
    {
        var s = Play();
        // Placed 20 m behind the hero and given a second to start walking, so it has a forward
        // direction to compare against.
        var h = Put<HumanController>("pedestrian", 0, -20);
        s.Execute("wait 1");
        Vector3 way = h.transform.forward, from = h.transform.position;
        h.Scare();
        s.Execute("wait 1");
        // A negative dot product with its earlier heading means it moved back the way it came; it
        // runs at speed 5.
        Assert.True(Vector3.Dot(h.transform.position - from, way) < 0);
        Assert.Equal(5f, h.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void SoldiersChaseShootReactDieAndVanish()
    {
        var s = Play();
        var soldier = Put<SoldierController>("soldier", 0, 15);
        var chaser = Put<SoldierController>("soldier", 0, 45);
        s.Execute("wait 3");
        // A dot product above 0.9 with Vector3.back means the soldier turned to face the hero
        // within about 26 degrees.
        Assert.True(Vector3.Dot(soldier.transform.forward, Vector3.back) > 0.9f);
        Assert.True(Hp() < 150);
        // A 4 m wide kinematic crate at z 8 stands between hero and soldier; seven more seconds
        // must pass with no exception in the session output.
        var crate = new GameObject("Crate");
        crate.transform.position = new Vector3(0, 0, 8);
        crate.AddComponent<BoxCollider>().size = new Vector3(4, 3, 1);
        crate.AddComponent<Rigidbody>().isKinematic = true;
        Assert.DoesNotContain("exception", s.Execute("wait 7"));
        // The second soldier, placed 45 m out, is expected to close in and stop about 20 m from
        // the hero.
        Assert.InRange(chaser.transform.position.z, 19f, 21f);
        // A 10-point hit switches off the NavMeshAgent for a moment; it is back on within a
        // second.
        soldier.Hit(10, Vector3.zero, true);
        Assert.False(soldier.GetComponent<NavMeshAgent>().enabled);
        s.Execute("wait 1");
        Assert.True(soldier.GetComponent<NavMeshAgent>().enabled);
        soldier.Hit(100, Vector3.zero, true);
        Assert.True(soldier.IsDead);
        // A soldier kill pays exactly 100 and adds 20 wanted percents.
        Assert.Equal(100, GameManager.Money);
        Assert.Equal(20, Percents());
        // A soldier placed 250 m away is destroyed within 0.1 s.
        var far = Put<SoldierController>("soldier", 0, 250);
        s.Execute("wait 0.1");
        Assert.True(far == null);
    }

    [Fact]
    public void TransformersShootAndKick()
    {
        var s = Play();
        var t = Put<TransformerController>("transformer", 0, 8);
        s.Execute("wait 4");
        // Its shots deal 10, its kicks 25.
        float lost = 150 - Hp();
        // A loss that is a whole multiple of 10 means only shots landed, e.g. 150 to 130 is two
        // shots.
        Assert.True(lost > 0 && lost % 10 == 0, "shots " + lost);
        // Moved to 1.5 m so that it kicks; the loss over the next 1.2 s must be a multiple of 25.
        t.transform.position = new Vector3(0, 0, 1.5f);
        float before = Hp();
        s.Execute("wait 1.2");
        lost = before - Hp();
        Assert.True(lost > 0 && lost % 25 == 0, "kicks " + lost);
    }

    [Fact]
    public void TruckUnloadsRecallsParksAndBurns()
    {
        var s = Play();
        var truck = Put<MilitaryTruckController>("truck", 0, 75);
        s.Execute("wait 3");
        // From 75 m the truck must drive closer than 61 m within 3 s and unload two or three
        // soldiers.
        Assert.True(truck.transform.position.z < 61f);
        var soldiers = Object.FindObjectsOfType<SoldierController>();
        Assert.InRange(soldiers.Length, 2, 3);
        // The hero steps out of the truck's 120 m, then back near it.
        Hero.transform.position = new Vector3(0, 1.9f, -80f);
        s.Execute("wait 5");
        // Once the hero is out of range for 5 s, the unloaded soldiers are gone from the scene.
        Assert.Empty(Object.FindObjectsOfType<SoldierController>());
        float z = truck.transform.position.z;
        s.Execute("wait 1");
        // The truck then drives more than 3 m further along -z within one more second.
        Assert.True(truck.transform.position.z < z - 3f);
        Hero.transform.position = truck.transform.position + new Vector3(0, 1.9f, -30f);
        s.Execute("wait 0.5");
        // The same soldier objects must be active again after the hero comes back; killing them
        // all destroys the truck and leaves the remaining car out of AI control.
        foreach (var soldier in soldiers)
        {
            Assert.True(soldier.gameObject.activeSelf);
            soldier.Hit(1000, Vector3.zero, true);
        }
        s.Execute("wait 0.1");
        Assert.True(truck == null);
        Assert.False(Object.FindObjectOfType<CarController>().isAiControling);

        int money = GameManager.Money;
        // A separate truck destroyed outright pays 200, gains a fire child and ends with an
        // Explode effect in the scene.
        var wreck = Put<MilitaryTruckController>("truck", 30, 30);
        s.Execute("wait 0.1");
        wreck.Hit(1000, Vector3.zero, true);
        Assert.Equal(money + 200, GameManager.Money);
        Assert.Contains(wreck.GetComponentsInChildren<Transform>(), t => t.name == "fire(Clone)");
        var body = wreck.GetComponentInChildren<MeshRenderer>();
        // Steps frames until the body material is no longer "Truck", capped at 300 so a missing
        // change fails the test instead of hanging.
        for (int i = 0; i < 300 && body.sharedMaterial.name == "Truck"; i++)
        {
            Host.Frame();
        }
        Assert.Equal("Burned", body.sharedMaterial.name);
        Assert.NotNull(Object.FindObjectOfType<Explode>());
    }

    [Fact]
    public void TankFollowsFiresAndRams()
    {
        var s = Play();
        // The rammer starts 10 m behind the prop on the same line; within 5 s the prop is gone and
        // the rammer is dead.
        var rammer = Put<Tank>("tank", 0, -70);
        var prop = Put<DestructableObject>("prop", 0, -60);
        s.Execute("wait 5");
        Assert.True(prop == null);
        Assert.True(rammer.IsDead);
        // The second tank is offset 12 m sideways from the first.
        var tank = Put<Tank>("tank", 12, -70);
        s.Execute("wait 14");
        // It brakes at 30 m and comes to rest some 3 m further on.
        Assert.InRange(Vector3.Distance(tank.transform.position, Hero.transform.position), 26f, 30f);
        Assert.True(Hp() < 150);
        Assert.False(tank.IsDead);
    }

    [Fact]
    public void PropsBreakPayAndRaiseWanted()
    {
        var s = Play();
        // Each 30-point hit is applied separately: the prop survives the first and is destroyed by
        // the second, which leaves debris, pays 5 to 14 and adds 10 percents.
        var prop = Put<DestructableObject>("prop", 20, 20);
        s.Execute("wait 0.1");
        prop.Hit(30, Vector3.zero, true);
        s.Execute("wait 0.1");
        Assert.False(prop.IsDead);
        prop.Hit(30, Vector3.zero, true);
        s.Execute("wait 0.1");
        Assert.True(prop == null);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "debris(Clone)");
        int money = GameManager.Money;
        Assert.InRange(money, 5, 14);
        Assert.Equal(10, Percents());
        // Placed 3 m ahead; walking forward into it breaks it, paying and raising wanted by the
        // same amounts again.
        var touched = Put<DestructableObject>("prop", 0, 3);
        s.Execute("move 0 1");
        s.Execute("wait 1");
        Assert.True(touched == null);
        Assert.InRange(GameManager.Money - money, 5, 14);
        Assert.Equal(20, Percents());
    }

    [Fact]
    public void WantedLevelPaysShowsStarsAndSpawns()
    {
        var s = Play();
        var wanted = WantedLevelManager.instance;
        // 60 percents show no star; 40 more reach 100, which pays 50 to 99, shows exactly one star
        // and spawns a soldier 45 to 50 m from the origin.
        wanted.AddWantedPercents(60);
        Assert.DoesNotContain("Star1", s.Execute("status"));
        wanted.AddWantedPercents(40);
        Assert.InRange(GameManager.Money, 50, 99);
        string status = s.Execute("status");
        Assert.Contains("Star1", status);
        Assert.DoesNotContain("Star2", status);
        s.Execute("wait 0.5");
        var spawned = Object.FindObjectOfType<SoldierController>();
        Assert.InRange(spawned.transform.position.magnitude, 45f, 50f);
    }

    [Fact]
    public void MissionKillPaysSpawnsAndStartsNext()
    {
        var s = Play();
        // A one-second sideways walk comes first; the first mission target must be found before
        // the loop starts.
        s.Execute("move 1 0");
        s.Execute("wait 1");
        s.Execute("move 0 0");
        s.Execute("wait 0.1");
        var arrow = Object.FindObjectOfType<Arrow2D>();
        for (int mission = 1; mission <= 2; mission++)
        {
            var target = Object.FindObjectsOfType<HumanController>().Single(h => h.name == "missionTarget(Clone)" && !h.IsDead);
            Assert.Same(target.transform, arrow.targetTransform);
            Transform cam = Camera.main.transform;
            Vector3 to = target.transform.position - cam.position;
            // Expected arrow angle is the yaw difference in the xz plane from camera forward to
            // target. For example, camera along +z (90 degrees) and target along +x (0 degrees)
            // gives DeltaAngle(90, 0) = -90; the arrow must match within 1 degree.
            float expected = Mathf.DeltaAngle(Mathf.Atan2(cam.forward.z, cam.forward.x) * Mathf.Rad2Deg, Mathf.Atan2(to.z, to.x) * Mathf.Rad2Deg);
            Assert.InRange(Mathf.DeltaAngle(expected, arrow.transform.localEulerAngles.z), -1f, 1f);
            int money = GameManager.Money;
            // Seed 9: a truck and a helicopter after mission 1, a second helicopter after mission 2.
            Random.InitState(9);
            target.Hit(1, Vector3.zero, true);
            // A mission kill pays double 100 + 50 × mission: 300 for the first and 400 for the
            // second.
            Assert.Equal(money + (100 + 50 * mission) * 2, GameManager.Money);
            Assert.Equal(mission + 1, MissionManager.Instance.MissionNumber);
            Vector3 hero = Hero.transform.position;
            // The next target is expected at the HumanWaypoint farthest from the hero; squared
            // distances are compared within 0.01.
            float farthest = Object.FindObjectsOfType<HumanWaypoint>().Max(w => (w.transform.position - hero).sqrMagnitude);
            Assert.Equal(farthest, (arrow.targetTransform.position - hero).sqrMagnitude, 0.01f);
            s.Execute("wait 0.1");
        }
        Assert.Equal(1, EnemyManager.Instance.TrucksCount);
        Assert.Equal(2, EnemyManager.Instance.HelicoptersCount);
    }

    [Fact]
    public void GunHeldOnStartPointDoesNotChainMissions()
    {
        var s = Play();
        s.Execute("hold Gun");
        // Turns 25 per step while holding Gun, 12 steps over 24 s; the mission number must stay
        // between 1 and 3.
        for (int i = 0; i < 12; i++)
        {
            s.Execute("look 25 0");
            s.Execute("wait 2");
        }
        Assert.InRange(MissionManager.Instance.MissionNumber, 1, 3);
    }

    [Fact]
    public void LifestealBeamAndDragonRockets()
    {
        var s = Play();
        var gun = Object.FindObjectOfType<Lifesteal>();
        int loaded = gun.LoadedAmmo;
        s.Execute("hold Gun");
        s.Execute("wait 1");
        Assert.True(gun.particle.activeSelf);
        // One second of the held beam uses 40 to 55 ammo, and the beam particle shows only while
        // Gun is held.
        Assert.InRange(loaded - gun.LoadedAmmo, 40, 55);
        s.Execute("release Gun");
        s.Execute("wait 0.1");
        Assert.False(gun.particle.activeSelf);

        // After transforming, Fire must launch one unparented rocket that moves along +z and is
        // gone within 2 s, after hurting the soldier 16 m ahead. Exactly one rocket stays
        // parented.
        s.Execute("press Transform");
        s.Execute("wait 2.5");
        var target = Put<SoldierController>("soldier", 0, 16);
        s.Execute("press Fire");
        s.Execute("wait 0.3");
        var rocket = Object.FindObjectsOfType<Rocket>().Single(r => r.transform.parent == null);
        Vector3 at = rocket.transform.position;
        s.Execute("wait 0.1");
        Assert.True(rocket.transform.position.z > at.z);
        s.Execute("wait 2");
        Assert.True(rocket == null);
        Assert.True(Health(target) < 100);
        Assert.Single(Object.FindObjectsOfType<Rocket>(), r => r.transform.parent != null);
    }

    [Fact]
    public void ExplosionFallsOffSoundsAndGoes()
    {
        Play();
        var near = Put<DestructableObject>("prop", 35, 30);
        var far = Put<DestructableObject>("prop", 30, 38);
        // A second collider on the same body does not double the hit.
        near.gameObject.AddComponent<BoxCollider>();
        Host.Frame();
        // At 5 and 8 m of 10 the factor is 1 - d²/r²: 0.75 and 0.36.
        Blast(new Vector3(30, 0, 30), 40);
        // Near is 5 m away (factor 0.75): 50 - 30 = 20. Far is 8 m away (factor 0.36): 50 - 14.4
        // shows up as 36.
        Assert.Equal(20, Health(near));
        Assert.Equal(36, Health(far));
        // The push scales the same way: 10 × 0.75 = 7.5 and 10 × 0.36 = 3.6.
        Assert.Equal(7.5f, near.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Assert.Equal(3.6f, far.GetComponent<Rigidbody>().velocity.magnitude, 3);
        Host.Frame();
        var effect = Object.FindObjectOfType<Explode>();
        var sound = effect.GetComponentInChildren<AudioSource>();
        Assert.Equal("Explosion", sound.clip.name);
        Assert.True(sound.isPlaying);
        // The effect plays its "Explosion" clip and must be destroyed within 1.1 s.
        Host.Run(1.1f);
        Assert.True(effect == null);
    }

    [Fact]
    public void ExplosionBeyondRadiusLeavesTargetAlone()
    {
        Play();
        // Its pivot lies 10.3 m away, its box reaches within 9.8 m.
        var prop = Put<DestructableObject>("prop", -19.7f, -30);
        Host.Frame();
        Blast(new Vector3(-30, 0, -30), 40);
        // The test expects the pivot distance, not the nearer box, to decide, so both health and
        // velocity stay untouched.
        Assert.Equal(50, Health(prop));
        Assert.Equal(Vector3.zero, prop.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void ExplosionForEnemyOnlySparesPlayer()
    {
        Play();
        var prop = Put<DestructableObject>("prop", 2, 0);
        Host.Frame();
        // With forEnemyOnly set, the hero at the origin keeps the full 150 while the prop 2 m away
        // is still hurt; the same blast without the flag hurts the hero.
        Blast(Vector3.zero, 40, true);
        Assert.Equal(150f, Hp());
        Assert.True(Health(prop) < 50);
        Blast(Vector3.zero, 40);
        Assert.True(Hp() < 150f);
    }

    [Fact]
    public void WeaponRateReloadAndMisfire()
    {
        Play();
        // Scenes.Set takes field/value pairs and returns the component. After one frame, 10 of the
        // 24 rounds are loaded and 14 stay stored.
        var w = Scenes.Set(new GameObject("W").AddComponent<Weapon>(), "capacity", 10, "storedAmmo", 24, "rateOfFire", 2f, "missfireClipName", "Misfire");
        Host.Frame();
        Assert.Equal(10, w.LoadedAmmo);
        Assert.Equal(14, w.StoredAmmo);
        Assert.True(w.Fire(Vector3.zero, true, Vector3.up));
        // At 2 shots per second the next shot waits about 0.5 s: still blocked at 0.46 s, allowed
        // by 0.52 s.
        Assert.False(w.Fire(Vector3.zero, true, Vector3.up));
        Host.Run(0.46f);
        Assert.False(w.CanShoot);
        Host.Run(0.06f);
        Assert.True(w.Fire(Vector3.zero, true, Vector3.up));
        // Reloading from 3 takes 7 of the 14 stored, leaving 7; reloading from 0 takes the last 7.
        Scenes.Set(w, "loadedAmmo", 3);
        w.Reload(true);
        Assert.Equal(10, w.LoadedAmmo);
        Assert.Equal(7, w.StoredAmmo);
        Scenes.Set(w, "loadedAmmo", 0);
        w.Reload(true);
        Assert.Equal(7, w.LoadedAmmo);
        // After this call the magazine reads 0 with nothing stored, so after 0.6 s firing fails
        // and the "Misfire" clip plays.
        w.Reload();
        Assert.Equal(0, w.LoadedAmmo);
        Host.Run(0.6f);
        Assert.False(w.Fire(Vector3.zero, true, Vector3.up));
        Assert.False(w.CanShoot);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "Misfire" && a.isPlaying);
    }

    [Fact]
    public void WantedLevelRulesAndTopCap()
    {
        var s = Play();
        var wanted = WantedLevelManager.instance;
        // 250 percents raise only one level, and the excess is dropped, leaving 0.
        wanted.AddWantedPercents(250);
        Assert.Equal(1, (int)Scenes.Get(wanted, "curWantedLevel"));
        Assert.Equal(0, Percents());
        // Each further 100 pays between level × 50 and level × 99, e.g. 100 to 198 at level 2.
        for (int level = 2; level <= 9; level++)
        {
            int money = GameManager.Money;
            wanted.AddWantedPercents(100);
            Assert.InRange(GameManager.Money - money, level * 50, level * 99);
        }
        int top = GameManager.Money;
        // At level 9 another 100 neither raises the level nor pays. The enemy cap of 10 rises to
        // 12 after one soldier is killed.
        wanted.AddWantedPercents(100);
        Assert.Equal(9, (int)Scenes.Get(wanted, "curWantedLevel"));
        Assert.Equal(top, GameManager.Money);
        Assert.Equal(10, (int)Scenes.Get(wanted, "maxEnemiesInTime"));
        s.Execute("wait 0.1");
        Object.FindObjectOfType<SoldierController>().Hit(1000, Vector3.zero, false);
        Assert.Equal(12, (int)Scenes.Get(wanted, "maxEnemiesInTime"));
    }

    [Fact]
    public void DistanceComparersOrderNearestFirst()
    {
        // Host.Reset gives an empty world; no Play is needed for comparers.
        Host.Reset();
        var points = new List<Transform>();
        foreach (float z in new[] { 5f, -1f, 3f, 1f })
        {
            points.Add(new GameObject("P").transform);
            points[points.Count - 1].position = new Vector3(0, 0, z);
        }
        var waypoints = points.Select(p => p.gameObject.AddComponent<Waypoint>()).ToList();
        // Distances from 2.5 are 0.5, 1.5, 2.5 and 3.5 for z 3, 1, 5 and -1, giving that order.
        points.Sort(new DistanceComparer(new Vector3(0, 0, 2.5f)));
        Assert.Equal(new[] { 3f, 1f, 5f, -1f }, points.Select(p => p.position.z));
        // From -0.5 the distances are 0.5, 1.5, 3.5 and 5.5, which sorts by ascending z.
        waypoints.Sort(new WaypointsDistanceComparer(new Vector3(0, 0, -0.5f)));
        Assert.Equal(new[] { -1f, 1f, 3f, 5f }, waypoints.Select(w => w.transform.position.z));
        // Points at z 1 and z -1 are both 1 m from the origin, so they compare equal; so do the
        // waypoints at -1 and 1.
        Assert.Equal(0, new DistanceComparer(Vector3.zero).Compare(points[1], points[3]));
        Assert.Equal(0, new WaypointsDistanceComparer(Vector3.zero).Compare(waypoints[0], waypoints[1]));
    }
}
