/*
 * Runs the menu and shop scenes through a Session by pressing named buttons, reading UI texts by
 * object name, and checking money, PlayerPrefs keys and which panels are shown. Shop sets Money
 * before opening the shop, so the prices paid and refused below follow from that amount. Press
 * asserts that each press is accepted, so a hidden or missing button fails at that step.
 */
using System.Linq;
using Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Takes the first Text with that name, so the checked names need to be unique among found Text
    /// objects.
    /// </summary>
    private static string Txt(string name)
    {
        return Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
    }

    /// <summary>
    /// This relies on hidden objects being left out of FindObjectsOfType. That is how a hidden Buy
    /// button or window counts as not shown.
    /// </summary>
    private static bool Shown(string name)
    {
        return Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
    }

    private static Session Shop(int money)
    {
        var s = new Session();
        PlayerPrefs.SetInt("Money", money);
        s.Execute("press Shop");
        return s;
    }

    private static void Press(Session s, string button, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Assert.StartsWith("pressed", s.Execute("press " + button));
        }
    }

    /// <summary>
    /// Counts the objects tagged Location in whichever scene is loaded.
    /// </summary>
    private static int Locations()
    {
        return Object.FindObjectsOfType<Transform>().Count(t => t.CompareTag("Location"));
    }

    [Fact]
    public void MenuStart()
    {
        var s = new Session();
        var menu = Object.FindObjectOfType<MenuManager>();
        var panel = (GameObject)Scenes.Get(menu, "loadingPanel");
        // LoadingAnim's Awake writes "Loading" only once the panel has been shown.
        Assert.Equal("Loading", panel.GetComponentInChildren<Text>(true).text);
        // The panel's text is already set while the panel itself stays hidden.
        Assert.False(panel.activeSelf);
        Assert.Contains(GBNHZinit.Listeners, l => l.Target as MenuManager == menu);
        var music = (AudioSource)Scenes.Get(Object.FindObjectOfType<AudioManager>(), "musicSource");
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("Menu", music.clip.name);
        // The count is one in the menu, still one after Play loads the game, and one after Shop
        // returns to the menu. Loading replaces the scene rather than adding to it.
        Assert.Equal(1, Locations());
        Press(s, "Play");
        s.Execute("wait 0.1");
        Assert.Equal(1, Locations());
        Press(s, "Shop");
        s.Execute("wait 0.1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Locations());
    }

    [Fact]
    public void ShopData()
    {
        new Session();
        var shop = Object.FindObjectOfType<ShopManager>();
        Assert.Equal(new[] { "Classic", "Crimson", "Arctic", "Jungle", "Gold", "Shadow" }, shop.items.Select(i => i.name));
        Assert.Equal(new[] { 0, 1000, 2500, 5000, 10000, 20000 }, shop.items.Select(i => i.price));
        Assert.Equal(new[] { 100, 100, 80, 120, 90, 90, 60, 80 }, shop.upgradeBars.Select(b => b.upgradePrices[0]));
        // Each bar's tenth price is ten times its first, for example 100 to 1000 for the first
        // bar.
        Assert.Equal(new[] { 1000, 1000, 800, 1200, 900, 900, 600, 800 }, shop.upgradeBars.Select(b => b.upgradePrices[9]));
        Assert.Equal(11, ShopManager.upgradesData.Length);
        Assert.Equal(7.5f, ShopManager.upgradesData[3].speedval);
        Assert.Equal(230, ShopManager.upgradesData[9].shieldval);
        Assert.Equal(9, ShopManager.rewardsData.Length);
        Assert.Equal(250, ShopManager.rewardsData[3].max);
        Assert.Equal(10, ShopManager.enemiesData.Length);
        Assert.Equal(50, ShopManager.enemiesData[6].shield);
    }

    [Fact]
    public void BrowseSkins()
    {
        var s = Shop(1000);
        // Crimson costs exactly the 1000 on hand. Four more Next presses reach Shadow, the sixth
        // and last item, which is unowned, so Buy shows and selectedItem stays 1. One more Next
        // wraps to Classic, which shows no Buy button and becomes selected (0).
        Press(s, "Next");
        Press(s, "Buy");
        Press(s, "Next", 4);
        Assert.Equal("Shadow", Txt("ItemName"));
        Assert.Equal("20000", Txt("ItemPrice"));
        Assert.True(Shown("Buy"));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedItem"));
        Press(s, "Next");
        Assert.Equal("Classic", Txt("ItemName"));
        Assert.Equal(0, PlayerPrefs.GetInt("selectedItem"));
        Assert.False(Shown("Buy"));
        // Previous wraps back to Shadow, and four more reach Crimson, which as an owned item is
        // selected again.
        Press(s, "Previous");
        Assert.Equal("Shadow", Txt("ItemName"));
        Press(s, "Previous", 4);
        Assert.Equal("Crimson", Txt("ItemName"));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedItem"));
        Assert.False(Shown("Buy"));
    }

    [Fact]
    public void BuySkin()
    {
        var s = Shop(2000);
        Press(s, "Next");
        Assert.True(Shown("Buy"));
        // Crimson takes 1000 of the 2000, and is saved as ItemBuyed1, selected and logged. Arctic
        // at 2500 is then unaffordable: Buy opens NoMoneyWindow and changes neither money,
        // ownership nor selection.
        Press(s, "Buy");
        Assert.Equal(1000, GameManager.Money);
        Assert.Equal("1000", Txt("ShopMoney"));
        Assert.Equal(1, PlayerPrefs.GetInt("ItemBuyed1"));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedItem"));
        Assert.False(Shown("Buy"));
        Assert.Contains("Buy Item, Crimson", LANRIDORFlurry.Instance.Events);
        Press(s, "Next");
        Assert.False(Shown("NoMoneyWindow"));
        Press(s, "Buy");
        Assert.True(Shown("NoMoneyWindow"));
        Press(s, "Close");
        Assert.False(Shown("NoMoneyWindow"));
        Assert.Equal(1000, GameManager.Money);
        Assert.Equal(0, PlayerPrefs.GetInt("ItemBuyed2"));
        Assert.Equal(1, PlayerPrefs.GetInt("selectedItem"));
    }

    [Fact]
    public void UpgradeBars()
    {
        var s = Shop(1300);
        // Health level 1 on Classic costs 100 (1300 to 1200), and the next level shows 200. After
        // Crimson is bought (200 left), its own Health bar reads 0/10 and costs 100 again, and the
        // 200 for level 2 is refused. Back on Classic, bar 7's first price of 80 leaves 20 and is
        // stored only under Item0.
        Press(s, "Upgrade0");
        Assert.Equal(1200, GameManager.Money);
        Assert.Equal(1, PlayerPrefs.GetInt("Item0Upgrade0"));
        Assert.Equal("1/10", Txt("HealthLevel"));
        Assert.Equal("200", Txt("HealthPrice"));
        Press(s, "Next");
        Press(s, "Buy");
        Assert.Equal("0/10", Txt("HealthLevel"));
        Press(s, "Upgrade0");
        Assert.Equal(100, GameManager.Money);
        Press(s, "Upgrade0");
        Assert.True(Shown("NoMoneyWindow"));
        Assert.Equal(100, GameManager.Money);
        Assert.Equal(1, PlayerPrefs.GetInt("Item1Upgrade0"));
        Assert.Equal("1/10", Txt("HealthLevel"));
        Press(s, "Previous");
        Press(s, "Upgrade7");
        Assert.Equal(20, GameManager.Money);
        Assert.Equal(1, PlayerPrefs.GetInt("Item0Upgrade7"));
        Assert.Equal(0, PlayerPrefs.GetInt("Item1Upgrade7"));
    }

    [Fact]
    public void RewardedPayout()
    {
        var s = Shop(50);
        Press(s, "Reward");
        // The payout is whatever GBNHZinit.GetDelay returns for reward1, which must be 100 here to
        // reach 150.
        Assert.Equal(50 + (int)GBNHZinit.GetDelay("reward1"), GameManager.Money);
        Assert.Equal(150, GameManager.Money);
        Assert.Equal("150", Txt("ShopMoney"));
    }

    [Fact]
    public void YouTube()
    {
        var s = new Session();
        // The press answers with the address it would open; only its prefix is checked.
        Assert.Contains("open url: https://www.youtube.com/channel/", s.Execute("press YouTube"));
    }

    [Fact]
    public void PlayAndBackToShop()
    {
        var s = new Session();
        Assert.False(Shown("LoadingPanel"));
        Press(s, "Play");
        // The loading panel shows at once while the scene is still Menu. The switch to Game lands
        // by the next 0.1 s wait.
        Assert.True(Shown("LoadingPanel"));
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        s.Execute("wait 0.1");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<Controllers.PlayerController>());
        // Shop from the game returns to the menu straight into the shop panel, and ToShop reads 0
        // afterwards.
        Press(s, "Shop");
        Assert.True(Shown("LoadingPanel"));
        s.Execute("wait 0.1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(Shown("ShopPanel"));
        Assert.False(Shown("MenuPanel"));
        Assert.False(Shown("LoadingPanel"));
        Assert.Equal(0, PlayerPrefs.GetInt("ToShop"));
    }

    [Fact]
    public void UpgradeCaps()
    {
        var s = Shop(100000);
        var shop = Object.FindObjectOfType<ShopManager>();
        // Ten Health levels cost 100 + 200 + … + 1000 = 5500, leaving 94500. At 10/10 the price
        // shows 0 and the button hides, and a direct UpgradeLevelUp(0) changes neither level nor
        // money.
        Press(s, "Upgrade0", 10);
        Assert.Equal(94500, GameManager.Money);
        Assert.Equal("10/10", Txt("HealthLevel"));
        Assert.Equal("0", Txt("HealthPrice"));
        Assert.False(Shown("Upgrade0"));
        shop.UpgradeLevelUp(0);
        Assert.Equal(10, PlayerPrefs.GetInt("Item0Upgrade0"));
        Assert.Equal(94500, GameManager.Money);
        // A maximumUpgradeLvl of 2 hides bar 1's button after two levels. An item's maxUpgrade of
        // 1 caps bar 2 after one level, even with the global cap back at 10.
        Scenes.Set(shop, "maximumUpgradeLvl", 2);
        Press(s, "Upgrade1", 2);
        Assert.False(Shown("Upgrade1"));
        Scenes.Set(shop, "maximumUpgradeLvl", 10);
        shop.items[0].maxUpgrade = 1;
        Press(s, "Upgrade2");
        Assert.False(Shown("Upgrade2"));
        shop.UpgradeLevelUp(2);
        Assert.Equal(1, PlayerPrefs.GetInt("Item0Upgrade2"));
    }

    [Fact]
    public void SavedSkinSurvivesMenuStart()
    {
        // Crimson is bought and selected, then the game is played and left. The menu restarts on
        // Crimson with no Buy button.
        var s = Shop(1000);
        Press(s, "Next");
        Press(s, "Buy");
        Press(s, "Play");
        s.Execute("wait 0.1");
        Press(s, "Shop");
        s.Execute("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("selectedItem"));
        Assert.Equal("Crimson", Txt("ItemName"));
        Assert.False(Shown("Buy"));
    }
}
