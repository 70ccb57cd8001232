// One test a job of ../shared/JOBS.md, played in the example's scene, then the rules that the jobs rest on.
// Each test starts from a fresh scene (xunit runs the tests of one class one after the other).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// Each test gets a fresh writer, set after Scene.Load, so it holds only what the test itself
    /// prints.
    /// </summary>
    readonly StringWriter log = new();

    public GameTests()
    {
        Scene.Load();
        Console.SetOut(log);
    }

    static T[] All<T>() where T : Component => Object.FindObjectsOfType<T>();

    /// <summary>
    /// Instantiate loads the copy, which calls its Awake; its Start waits for the next frame.
    /// </summary>
    static T Spawn<T>(GameObject prefab, float x) where T : Component => Object.Instantiate(prefab, new Vector3(x, 0), Quaternion.identity).GetComponent<T>();

    static void UpgradeAll(params string[] parts)
    {
        foreach (var part in parts)
            for (var i = 0; i < 3; i++)
                Scene.turret.Upgrade(part);
    }

    [Fact]
    public void EnemyWavesComeEveryWaveDelayWithOneMoreEnemy()
    {
        // Scene.Load already played one frame, so these runs end at about 4.92 s and 5.12 s. The
        // first enemy appears in that window, near the startPoint at x = 10.
        Engine.Run(4.9f);
        Assert.Empty(All<Enemy>());
        Engine.Run(0.2f);
        var first = Assert.Single(All<Enemy>()).transform.position;
        Assert.InRange(first.x, 9.5f, 10);
        Assert.InRange(first.y, -1, 1);
        // The clock goes to about 25.12 s with still one enemy, then to 25.62 s with two, which
        // brackets the second wave.
        Engine.Run(20);
        Assert.Single(All<Enemy>());
        Engine.Run(0.5f);
        Assert.Equal(2, All<Enemy>().Length);
    }

    [Fact]
    public void EnemyWalksToTheEndPointAndDiesIntoScrap()
    {
        var enemy = Spawn<Enemy>(Scene.enemy, 10);
        // Starting from x = 10, about 1.25 s of walking leaves the enemy near 7.5, which is about
        // 2 units a second.
        Engine.Run(1.25f);
        Assert.Equal(7.5, enemy.transform.position.x, 0.1);
        var at = enemy.transform.position;
        enemy.DamageEnemy(5);
        // No frame runs between the hit and these checks, so the death and the scrap drop happen
        // inside DamageEnemy.
        Assert.True(enemy == null);
        Assert.Equal(at, Assert.Single(All<Scrap>()).transform.position);
    }

    [Fact]
    public void TurretShootsTheNearestEnemyUntilItDiesThenTurnsBack()
    {
        // Removing the WaveManager leaves the enemy spawned below as the only target.
        Object.Destroy(All<WaveManager>()[0]);
        var enemy = Spawn<Enemy>(Scene.enemy, 10);
        enemy.DamageEnemy(3);
        Engine.Run(0.6f);
        Assert.True(Assert.Single(All<Projectile>()).GetComponent<Rigidbody2D>().velocity.x > 0);
        Assert.True(Scene.turretPivot.rotation != Quaternion.identity);
        Engine.Run(1);
        Assert.True(enemy != null);
        Engine.Run(1.5f);
        Assert.True(enemy == null);
        Engine.Run(3.5f);
        // By about 6.62 s the pivot is back at the identity rotation.
        Assert.True(Scene.turretPivot.rotation == Quaternion.identity);
    }

    [Fact]
    public void ScrapIsCollectedOnceByThePointerOrAfterItsLifetime()
    {
        var (hovered, left) = (Spawn<Scrap>(Scene.scrap, 0), Spawn<Scrap>(Scene.scrap, 5));
        hovered.SetScrapValue(30);
        Engine.Run(2.8f);
        Assert.True(hovered.transform.position.y < -0.7f);
        Engine.pointer = hovered.transform.position;
        // The pointer is picked up by the next frame's OnMouseEnter check, and 130 is the starting
        // 100 plus the 30 set above.
        Engine.Run(0.02f);
        Assert.Equal(130, GameManager.scrap);
        Engine.Run(0.4f);
        Assert.Equal(140, GameManager.scrap);
        Engine.Run(0.5f);
        Assert.True(hovered == null && left == null);
    }

    [Fact]
    public void PlantShopBuysPlantsUntilTheGardenIsComplete()
    {
        Assert.Equal(new[] { "50", "75" }, Scene.costLabels.Take(2).Select(l => l.text));
        Scene.shop.GrowPlant(1);
        // 100 less the 75 of plant index 1 leaves 25, and the first plant takes build location 0.
        Assert.Equal(25, GameManager.scrap);
        Assert.Equal(Scene.buildLocations[0].position, Assert.Single(All<Plant2>()).transform.position);
        GameManager.scrap = 100;
        Scene.shop.GrowPlant(0);
        Scene.shop.GrowPlant(0);
        Engine.Run(0.5f);
        Assert.True(GameManager.plantsDone);
        Assert.False(Scene.plantPanel.activeSelf);
    }

    [Fact]
    public void PlantsGrowThenDropScrap()
    {
        // 125 is exactly the 50 and 75 of the two plants.
        GameManager.scrap = 125;
        Scene.shop.GrowPlant(0);
        Scene.shop.GrowPlant(1);
        var (spinner, breezy) = (All<Plant1>()[0].transform, All<Plant2>()[0].transform);
        Engine.Run(2.5f);
        Assert.InRange(spinner.localScale.x, 0.2f, 0.9f);
        Engine.Run(2.6f);
        Assert.Equal(1, spinner.localScale.x, 0.001);
        Assert.Single(All<Scrap>());
        // The second plant reaches full size only by about 10.1 s; after that each plant has scrap
        // within 1.5 units of it.
        Engine.Run(5);
        Assert.Equal(1, breezy.localScale.x, 0.001);
        Assert.Contains(All<Scrap>(), s => Vector2.Distance(s.transform.position, breezy.position) < 1.5f);
        Assert.Contains(All<Scrap>(), s => Vector2.Distance(s.transform.position, spinner.position) < 1.5f);
    }

    [Fact]
    public void TurretUpgradesAllNineThenTheTurretIsDone()
    {
        // 900 is enough for all nine upgrades.
        GameManager.scrap = 900;
        Scene.turret.Upgrade("Damage");
        Assert.Equal(850, GameManager.scrap);
        Assert.Equal("100", Scene.costLabels[2].text);
        Assert.True(Scene.upgradeParts[0].activeSelf);
        Scene.turret.Upgrade("Damage");
        Scene.turret.Upgrade("Damage");
        UpgradeAll("Fire Rate", "Pierce");
        Assert.All(Scene.costLabels.Skip(2), l => Assert.Equal("N/A", l.text));
        Assert.All(Scene.upgradeParts, p => Assert.True(p.activeSelf));
        Engine.Run(0.5f);
        Assert.True(GameManager.turretDone);
        Assert.False(Scene.upgradePanel.activeSelf);
    }

    [Fact]
    public void ScrapCounterShowsTheScrapUpTo99999()
    {
        // Load's first frame has already written the starting 100 to the label.
        Assert.Equal("100", Scene.scrapLabel.text);
        GameManager.scrap += 5;
        Engine.Run(0.02f);
        Assert.Equal("105", Scene.scrapLabel.text);
        GameManager.scrap = 100000;
        Engine.Run(0.02f);
        Assert.Equal("99999", Scene.scrapLabel.text);
    }

    [Fact]
    public void KeyEHidesThenShowsThePanels()
    {
        Engine.Press("e");
        Engine.Run(1);
        // Scene.Load placed both panels at y = 100. One key press slides them to -900 within a
        // second, and a second press brings them back.
        Assert.Equal(-900, Scene.plantPanel.transform.position.y, 0.01);
        Assert.Equal(-900, Scene.upgradePanel.transform.position.y, 0.01);
        Engine.Press("e");
        Engine.Run(1);
        Assert.Equal(100, Scene.plantPanel.transform.position.y, 0.01);
        Assert.Equal(100, Scene.upgradePanel.transform.position.y, 0.01);
    }

    [Fact]
    public void WinningSpawnsTheFriendAndStopsTheScrap()
    {
        GameManager.scrap = 10000;
        for (var i = 0; i < 3; i++)
            Scene.shop.GrowPlant(0);
        UpgradeAll("Damage", "Fire Rate", "Pierce");
        Engine.Run(0.1f);
        var friend = Assert.Single(All<Friendly>()).transform;
        // The friend starts near friendSpawn at x = -12 and ends on friendEndPoint at x = -8.
        Assert.True(friend.position.x < -11.5f);
        Engine.Run(0.4f);
        Assert.False(Scene.scrapPanel.activeSelf);
        Engine.Run(5.5f);
        Assert.Equal(-8, friend.position.x, 0.01);
        // Build locations are at y = -4, and once the game is won no scrap lies below -2.
        Assert.DoesNotContain(All<Scrap>(), s => s.transform.position.y < -2);
    }

    [Fact]
    public void PlantShopRefusesWithTooLittleScrapOrNoPlaceLeft()
    {
        // 74 is one short of the 75 that plant index 1 costs.
        GameManager.scrap = 74;
        Scene.shop.GrowPlant(1);
        Assert.Contains("Cannot grow plant.", log.ToString());
        Assert.Equal(74, GameManager.scrap);
        GameManager.scrap = 1000;
        for (var i = 0; i < 3; i++)
            Scene.shop.GrowPlant(0);
        log.GetStringBuilder().Clear();
        Scene.shop.GrowPlant(0);
        Assert.Contains("Cannot grow plant.", log.ToString());
        // 1000 less three plants at 50 is 850; the fourth grow, with all three locations taken,
        // spends nothing.
        Assert.Equal(850, GameManager.scrap);
        Assert.Equal(3, All<Plant1>().Length);
    }

    [Fact]
    public void UpgradesRefuseTooLittleScrapAFourthAndAnotherWord()
    {
        GameManager.scrap = 49;
        Scene.turret.Upgrade("Pierce");
        Assert.Equal("", log.ToString());
        Assert.Equal(49, GameManager.scrap);
        GameManager.scrap = 1000;
        UpgradeAll("Pierce");
        Scene.turret.Upgrade("Pierce");
        Scene.turret.Upgrade("Speed");
        // The expected line ends are \n, which Console.WriteLine writes only where
        // Environment.NewLine is \n.
        Assert.Equal("Cannot Upgrade Further\nSomething went wrong\n", log.ToString());
        // Three pierce upgrades cost 300 in all; the refused fourth and the unknown word spend
        // nothing.
        Assert.Equal(700, GameManager.scrap);
    }

    [Fact]
    public void ProjectileHitsAsManyEnemiesAsItPiercesOrFallsAfterThreeSeconds()
    {
        var (near, far) = (Spawn<Enemy>(Scene.enemy, 1), Spawn<Enemy>(Scene.enemy, 3));
        near.DamageEnemy(4);
        far.DamageEnemy(4);
        var shot = Spawn<Projectile>(Scene.projectile, -1);
        // The shot starts at x = -1, behind both enemies, which stand at 1 and 3 on its way to the
        // far one.
        shot.SetProjectile(far.transform, 1, 2);
        Engine.Run(0.1f);
        Assert.True(near == null && shot != null);
        Engine.Run(0.2f);
        Assert.True(far == null && shot == null);
        var stray = Spawn<Projectile>(Scene.projectile, 0);
        // Aimed at the turret pivot, where no enemy stands, the shot meets nothing and must vanish
        // between about 2.9 and 3.1 s.
        stray.SetProjectile(Scene.turretPivot, 1, 1);
        Engine.Run(2.9f);
        Assert.True(stray != null);
        Engine.Run(0.2f);
        Assert.True(stray == null);
    }
}
