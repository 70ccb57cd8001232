// Plays the game: builds the scene, then takes the player's commands, one a line, from standard input. Each command
// plays one frame (1/50 s), `wait S` plays S seconds; then a line shows what the player sees.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Reads commands until standard input ends, turns each one into a change of input or a direct call
// on the scene's objects, then plays the command's time with Engine.Run. After that it prints one
// status line, read back from the scene's labels, panels and live objects. The invariant culture
// makes float.Parse take a dot as the decimal point, and the status line prints dots too.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene.Load();
for (string line; (line = Console.ReadLine()) != null;)
{
    // A limit of two keeps spaces in the argument, so "upgrade Fire Rate" gives "upgrade" and
    // "Fire Rate".
    var words = line.Trim().Split(' ', 2);
    var rest = words.Length > 1 ? words[1] : "";
    var seconds = Time.fixedDeltaTime;
    switch (words[0])
    {
        case "wait":
            seconds = float.Parse(rest);
            break;
        case "mouse":
            var xy = rest.Split(' ');
            Engine.pointer = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]));
            break;
        case "key":
            Engine.Press(rest);
            break;
        case "grow":
            Scene.shop.GrowPlant(int.Parse(rest));
            break;
        case "upgrade":
            Scene.turret.Upgrade(rest);
            break;
        default:
            Console.WriteLine("Commands: wait S | mouse X Y | key K | grow 0 or 1 | upgrade Damage, Fire Rate or Pierce");
            // An unknown or empty command plays no frame and prints no status.
            continue;
    }
    Engine.Run(seconds);
    Console.WriteLine($"scrap {Scene.scrapLabel.text} | enemies{All<Enemy>()} | pickups{All<Scrap>()} | plants{Plants()}"
        + $" | costs {string.Join(" ", Scene.costLabels.Select(l => l.text))} | panels scrap {Panel(Scene.scrapPanel)}, plant {Panel(Scene.plantPanel)},"
        + $" upgrade {Panel(Scene.upgradePanel)} | friend{All<Friendly>()}");
}

static string At(Component c) => $" ({c.transform.position.x:0.0}, {c.transform.position.y:0.0})";
static string All<T>() where T : Component => string.Concat(UnityEngine.Object.FindObjectsOfType<T>().Select(At));
static string Plants() => string.Concat(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is Plant1 || b is Plant2)
    .Select(p => $" {p.GetType().Name}{At(p)} size {p.transform.localScale.x:0.00}"));
// activeSelf ignores the parents, so a panel under a hidden parent still reads shown.
static string Panel(GameObject panel) => (panel.activeSelf ? "shown" : "hidden") + At(panel.transform);
