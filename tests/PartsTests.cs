/*
 * Checks the parts around the hero: pause, the money floor, audio by clip name, the shop camera
 * and analytics events, HUD cooldowns, the death camera, the string-keyed event bus and ragdoll
 * swapping. Game sets Money before Play and waits half a second so the game scene is running.
 * EventBus and the ragdoll tests call Host.Reset instead of starting a Session, and they build
 * their own objects.
 */
using System.Linq;
using Controllers;
using Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    private static Session Game(int money = 0)
    {
        var s = new Session();
        PlayerPrefs.SetInt("Money", money);
        s.Execute("press Play");
        s.Execute("wait 0.5");
        return s;
    }

    /// <summary>
    /// Throws if no Transform has that name.
    /// </summary>
    private static GameObject Find(string name)
    {
        return Object.FindObjectsOfType<Transform>().First(t => t.name == name).gameObject;
    }

    private static AudioSource Source(string field)
    {
        return (AudioSource)Scenes.Get(Object.FindObjectOfType<AudioManager>(), field);
    }

    [Fact]
    public void PauseStopsTimeAndResumeGoesOn()
    {
        Session s = Game();
        Transform hero = PlayerController.instance.transform;
        s.Execute("press Pause");
        // A real load shows the panel for one frame only, so it is shown here as LoadingManager does.
        var panel = (GameObject)Scenes.Get(LoadingManager.Instance, "loadingPanel");
        panel.SetActive(true);
        Text loading = panel.GetComponentInChildren<Text>();
        // While paused, Time.time stands still and movement does nothing, yet the loading text
        // still cycles to "Loading..". After Resume, one second of waiting adds one second to
        // Time.time and the hero walks.
        float time = Time.time;
        s.Execute("move 0 1");
        s.Execute("wait 1.1");
        Assert.Equal(time, Time.time);
        Assert.Equal(0f, hero.position.z);
        Assert.Contains("panels: PausePanel", s.Execute("status"));
        Assert.Contains("show pause", GBNHZshow.Records);
        Assert.Equal("Loading..", loading.text);
        panel.SetActive(false);
        s.Execute("press Resume");
        s.Execute("wait 1");
        Assert.Equal(time + 1f, Time.time, 3);
        Assert.True(hero.position.z > 1f);
        Assert.DoesNotContain("PausePanel", s.Execute("status"));
    }

    [Fact]
    public void MoneyNeverBelowZero()
    {
        Session s = Game(50);
        AudioSource sound = Source("soundSource");
        // 50 − 80 is clamped to 0 and plays no sound. A positive amount then plays the sound
        // source.
        GameManager.Instance.AddMoney(-80);
        Assert.Equal(0, GameManager.Money);
        Assert.Contains("Money=0", s.Execute("status"));
        Assert.False(sound.isPlaying);
        GameManager.Instance.AddMoney(30);
        Assert.Equal(30, GameManager.Money);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void SoundsAndMusicByName()
    {
        var s = new Session();
        Assert.Equal("Menu", Source("musicSource").clip.name);
        s.Execute("press Play");
        s.Execute("wait 0.5");
        AudioSource music = Source("musicSource");
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("Game", music.clip.name);
        Assert.Equal(0.5f, music.volume);
        // An unknown name leaves the current music playing; a known one switches the clip and
        // keeps it playing.
        AudioManager.PlayMusic("Nothing", 1f);
        AudioManager.PlayMusic("Menu", 1f);
        Assert.Equal("Menu", music.clip.name);
        Assert.True(music.isPlaying);
        // The unknown name creates no source, so exactly one holds Coin. It sits at the given
        // position and is destroyed within 1.1 s, which Unity's == null reports for destroyed
        // objects.
        AudioManager.PlaySound("Nothing", Vector3.one, 1f);
        AudioManager.PlaySound("Coin", Vector3.one, 1f);
        AudioSource coin = Object.FindObjectsOfType<AudioSource>().Single(a => a.clip != null && a.clip.name == "Coin");
        Assert.Equal(Vector3.one, coin.transform.position);
        Assert.True(coin.isPlaying);
        s.Execute("wait 1.1");
        Assert.True(coin == null);
    }

    [Fact]
    public void ShopPartsAndAnalytics()
    {
        var s = new Session();
        PlayerPrefs.SetInt("Money", 5000);
        s.Execute("press Shop");
        s.Execute("press Next");
        // Choosing an item moves the shop camera to that item's view point, View1 for the second
        // item.
        Assert.Equal(Find("View1").transform.position, Find("ShopCamera").transform.position);
        s.Execute("press Buy");
        s.Execute("press Upgrade0");
        string status = s.Execute("status");
        Assert.Contains("HealthName=Health | HealthLevel=1/10 | HealthPrice=200", status);
        Assert.Contains("HealthFill=0.10", status);
        s.Execute("press Play");
        s.Execute("wait 0.5");
        // Events are logged in order: the shop opening, the purchase, the upgrade with its bar
        // index and the level start.
        Assert.Equal(new[] { "Shop", "Buy Item, Crimson", "Upgrade, Health, 0", "Start Level 1" }, LANRIDORFlurry.Instance.Events);
    }

    [Fact]
    public void MenuButtonsShowOnlyWithAMenu()
    {
        var s = new Session();
        GameObject menu = Find("MenuPanel");
        // With MenuPanel hidden, Play is refused. Once the panel is shown again, YouTube is
        // accepted.
        menu.SetActive(false);
        s.Execute("wait 0.1");
        Assert.Contains("no active button Play", s.Execute("press Play"));
        menu.SetActive(true);
        s.Execute("wait 0.1");
        Assert.Contains("pressed YouTube", s.Execute("press YouTube"));
    }

    [Fact]
    public void HudParts()
    {
        Session s = Game();
        // A kick locks its button for one second. At 0.5 s the press is refused with 0.5 left, and
        // at 1.1 s the cooldown reads 0.00 and the press is accepted.
        s.Execute("press Kick");
        s.Execute("wait 0.5");
        Assert.Contains("no active button Kick", s.Execute("press Kick"));
        Assert.Contains("KickCooldown=0.5", s.Execute("status"));
        s.Execute("wait 0.6");
        Assert.Contains("KickCooldown=0.00", s.Execute("status"));
        Assert.Contains("pressed Kick", s.Execute("press Kick"));

        // The icon flips after each half second, so two half-second waits toggle it and toggle it
        // back.
        var icon = (GameObject)Scenes.Get(Object.FindObjectOfType<BlinkImage>(), "go");
        bool shown = icon.activeSelf;
        s.Execute("wait 0.5");
        Assert.NotEqual(shown, icon.activeSelf);
        s.Execute("wait 0.5");
        Assert.Equal(shown, icon.activeSelf);

        Transform buttons = Find("RobotButtons").transform;
        Assert.Equal(1600f, buttons.position.x, 2);
        buttons.position = new Vector3(0f, 200f, 0f);
        // Key U puts RobotButtons back at x = 1600 after the test has moved it.
        s.Execute("key U");
        Assert.Equal(1600f, buttons.position.x, 2);

        PlayerController.instance.Hit(100000, Vector3.zero);
        s.Execute("wait 1");
        Transform death = Object.FindObjectOfType<DeathCameraController>().transform;
        Vector3 toBody = (PlayerController.instance.transform.position - death.position).normalized;
        // After death, the death camera's forward points at the hero's body.
        Assert.True(Vector3.Distance(toBody, death.forward) < 0.001f);
    }

    [Fact]
    public void EventBus()
    {
        // Listeners are kept per event name. Removing countA stops only that listener, so a counts
        // once and b twice. Removing from and firing an unknown name do nothing and don't throw.
        Host.Reset();
        int a = 0, b = 0;
        UnityAction countA = () => a++;
        LANRIDOREventManager.AddEventListener(LANRIDOREvent.BUY, countA);
        LANRIDOREventManager.AddEventListener(LANRIDOREvent.BUY, () => b++);
        LANRIDOREventManager.TriggerEvent(LANRIDOREvent.BUY);
        LANRIDOREventManager.RemoveEventListener(LANRIDOREvent.BUY, countA);
        LANRIDOREventManager.TriggerEvent(LANRIDOREvent.BUY);
        LANRIDOREventManager.RemoveEventListener("nobody", countA);
        LANRIDOREventManager.TriggerEvent("nobody");
        Assert.Equal(1, a);
        Assert.Equal(2, b);
    }

    /// <summary>
    /// Builds a two-bone ragdoll prefab (hips with a spine child, both with rigid bodies) and a
    /// soldier under an Enemies parent. The soldier's Hips and Spine hold the pose to copy: hips at
    /// (5, 1, 5), spine half a metre above and turned 90°.
    /// </summary>
    private static RagdollHelper Model()
    {
        Host.Reset();
        GameObject ragdoll = Host.Prefab("Ragdoll");
        GameObject pelvis = Host.Prefab("mixamorig:Hips", ragdoll.transform);
        pelvis.AddComponent<Rigidbody>();
        Host.Prefab("Spine", pelvis.transform).AddComponent<Rigidbody>();
        var model = new GameObject("Soldier");
        model.transform.SetParent(new GameObject("Enemies").transform);
        model.transform.position = new Vector3(5f, 0f, 5f);
        var hips = new GameObject("Hips");
        hips.transform.SetParent(model.transform, false);
        hips.transform.localPosition = new Vector3(0f, 1f, 0f);
        var spine = new GameObject("Spine");
        spine.transform.SetParent(hips.transform, false);
        spine.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        spine.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        var helper = model.AddComponent<RagdollHelper>();
        helper.ragdoll = ragdoll;
        return helper;
    }

    [Fact]
    public void RagdollSwapsForModel()
    {
        RagdollHelper helper = Model();
        Transform parent = helper.transform.parent;
        // Load returns the ragdoll's hips placed on the model's bones. It also puts the new model
        // under the old parent and hides the old model.
        Transform hips = helper.Load();
        Assert.Equal("mixamorig:Hips", hips.name);
        Assert.Equal(new Vector3(5f, 1f, 5f), hips.position);
        Transform spine = hips.GetChild(0);
        Assert.Equal(new Vector3(5f, 1.5f, 5f), spine.position);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), spine.rotation) < 0.01f);
        Assert.Equal(parent, helper.newModel.transform.parent);
        Assert.False(helper.gameObject.activeSelf);

        helper = Model();
        // An explosion at ground level below the hips throws every body upward.
        helper.ExplosionLoad(new Vector3(5f, 0f, 5f), 10f);
        Assert.All(helper.newModel.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.velocity.y > 0f));

        helper = Model();
        // A punch from (5, 1, 3) points 2 m along +z to the hips, so the hips get exactly (0, 0,
        // 10) and the spine stays at rest.
        helper.PunchLoad(new Vector3(5f, 1f, 3f), 10f);
        Rigidbody[] bodies = helper.newModel.GetComponentsInChildren<Rigidbody>();
        Assert.Equal(new Vector3(0f, 0f, 10f), bodies[0].velocity);
        Assert.Equal(Vector3.zero, bodies[1].velocity);
        Assert.False(helper.gameObject.activeSelf);
    }
}
