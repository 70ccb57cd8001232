// The part of Unity's editor and loader: builds the game's scene in code, as ../shared/JOBS.md lists it, and sets
// the scripts' serialized fields by reflection. Sizes, costs and places are this example's choice.
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

public static class Scene
{
    public static GameObject enemy, scrap, projectile, scrapPanel, plantPanel, upgradePanel;
    public static GameObject[] upgradeParts;
    public static Transform turretPivot;
    public static Transform[] buildLocations;
    public static TextMeshProUGUI scrapLabel;
    public static TextMeshProUGUI[] costLabels;
    public static BuildManager shop;
    public static Turret turret;

    // A fresh scene, after its first frame.
    public static void Load()
    {
        Engine.NewScene();
        var root = new GameObject();
        // Prefabs such as this one are not under root, so they never enter the scene: no frame
        // runs them and FindObjectsOfType skips them. They serve only as originals for
        // Instantiate.
        scrap = Body(0.5f);
        Add<Scrap>(scrap);
        enemy = WithPivot<Enemy>("scrap", scrap);
        enemy.tag = "Enemy";
        enemy.AddComponent<CapsuleCollider2D>().size = new Vector2(1, 2);
        projectile = Body(0.2f);
        // rB gets the projectile's own Rigidbody2D, and the hit particle is an empty object
        // outside the scene.
        Add<Projectile>(projectile, "rB", projectile.AddComponent<Rigidbody2D>(), "hitParticle", new GameObject());

        scrapPanel = Make(root.transform, 100, 500);
        plantPanel = Make(root.transform, 200, 100);
        upgradePanel = Make(root.transform, 800, 100);
        scrapLabel = Label(scrapPanel);
        // The order is fixed: two plant costs, then damage, fire rate and pierce. The indexes
        // below, Program and the tests all rely on it.
        costLabels = new[] { Label(plantPanel), Label(plantPanel), Label(upgradePanel), Label(upgradePanel), Label(upgradePanel) };

        Add<GameManager>(Make(root.transform, 0, 0), "scrapUI", scrapLabel, "scrapPanel", scrapPanel, "upgradePanel", upgradePanel,
            "plantPanel", plantPanel, "friend", WithPivot<Friendly>(), "friendSpawn", Make(root.transform, -12, 0).transform,
            "friendEndPoint", Make(root.transform, -8, 0).transform);
        buildLocations = new[] { Make(root.transform, -2, -4).transform, Make(root.transform, 1, -4).transform, Make(root.transform, 4, -4).transform };
        // The plant and plantCost arrays pair up by index: Plant1 with 50 and Plant2 with 75.
        shop = Add<BuildManager>(Make(root.transform, 0, 0), "plant", new[] { WithPivot<Plant1>("scrap", scrap), WithPivot<Plant2>("scrap", scrap) },
            "plantCost", new[] { 50, 75 }, "buildLocation", buildLocations, "spinnerCost", costLabels[0], "brezzyCost", costLabels[1], "plantPanel", plantPanel);

        var tower = Make(root.transform, -6, 0);
        turretPivot = Make(tower.transform, 0, 0).transform;
        // Nine hidden parts sit on the tower and are split below into three runs of three: 0 to 2
        // for damage, 3 to 5 for fire rate and 6 to 8 for pierce.
        upgradeParts = Enumerable.Range(0, 9).Select(i => Make(tower.transform, 0, 0)).ToArray();
        upgradeParts.ToList().ForEach(p => p.SetActive(false));
        turret = Add<Turret>(tower, "pivotPoint", turretPivot, "firePoint", Make(turretPivot, 0, 0.5f).transform, "projectile", projectile,
            "audioPlayer", tower.AddComponent<AudioSource>(), "damageCostText", costLabels[2], "fireRateCostText", costLabels[3],
            "pierceCostText", costLabels[4], "upgradePanel", upgradePanel, "upgradeDamageParts", upgradeParts[0..3],
            "upgradeFireRateParts", upgradeParts[3..6], "upgradePierceParts", upgradeParts[6..9]);
        Add<WaveManager>(Make(root.transform, 0, 0), "enemy", enemy, "startPoint", Make(root.transform, 10, 0).transform);

        // Loading root calls Awake on every behaviour under it, before the frame below plays Start
        // and Update and moves the clock to 0.02 s.
        Engine.Load(root);
        Engine.Run(Time.fixedDeltaTime);
    }

    /// <summary>
    /// The position is local, so Make(tower.transform, 0, 0) puts an object on the tower, at (-6,
    /// 0) in the scene.
    /// </summary>
    static GameObject Make(Transform parent, float x, float y)
    {
        var g = new GameObject();
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y);
        return g;
    }

    static GameObject Body(float size)
    {
        var g = new GameObject();
        g.AddComponent<CapsuleCollider2D>().size = new Vector2(size, size);
        return g;
    }

    /// <summary>
    /// The component's own fields are set first, then its pivotPoint, which is a child at the
    /// object's origin.
    /// </summary>
    static GameObject WithPivot<T>(params object[] fields) where T : Component, new()
    {
        var g = new GameObject();
        Set(Add<T>(g, fields), "pivotPoint", Make(g.transform, 0, 0).transform);
        return g;
    }

    static TextMeshProUGUI Label(GameObject panel) => Make(panel.transform, 0, 0).AddComponent<TextMeshProUGUI>();

    static T Add<T>(GameObject g, params object[] fields) where T : Component, new() => Set(g.AddComponent<T>(), fields);

    /// <summary>
    /// fields holds name and value pairs. GetField with these flags finds only non-public instance
    /// fields declared on the component's own type, so a public, inherited or misspelled name gives
    /// null and the call throws.
    /// </summary>
    static T Set<T>(T component, params object[] fields)
    {
        for (var i = 0; i < fields.Length; i += 2)
            component.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }
}
