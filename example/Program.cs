// A stand-in for the host's part, which the Unity engine plays for the game: it builds the scenes in
// code (blank placeholder sprites), takes keys from standard input a line at a time, runs them as
// frames of 1/60 s through the engine stand-in, and prints what a player would see and hear.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Example
{
    const string Usage = "usage: left, right, jump, q joined with +, or wait, start, exit; then how many frames (default 1)";
    static readonly string[] Words = { "left", "right", "jump", "q", "wait", "start", "exit" };

    static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.builder = Build;
        SceneManager.LoadScene("StartScene");
        PlayerLoop.Step(0);
        Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            var keys = words[0].Split('+');
            int frames = 1;
            if (words.Length > 2 || words.Length == 2 && (!int.TryParse(words[1], out frames) || frames < 1) || keys.Except(Words).Any())
            {
                Console.WriteLine(Usage);
                continue;
            }
            Input.axes["Horizontal"] = (keys.Contains("right") ? 1 : 0) - (keys.Contains("left") ? 1 : 0);
            Input.axes["Jump"] = keys.Contains("jump") ? 1 : 0;
            Input.buttons.Clear();
            if (keys.Contains("q")) Input.buttons.Add("Q");
            // The start screen's Start and Exit buttons call these on its light, as its UI does.
            var buttons = PlayerLoop.objects.Select(o => o.GetComponent<WaveChange>()).FirstOrDefault(w => w != null && w.StartScreen);
            if (keys.Contains("start")) buttons?.levelStart();
            if (keys.Contains("exit")) buttons?.Exit();
            for (int i = 0; i < frames; i++) PlayerLoop.Step(1 / 60f);
            Show();
            if (Application.quitRequested)
            {
                Console.WriteLine("The game quit.");
                return;
            }
        }
    }

    // An object with a blank sprite named after it, and a box collider where trigger is given.
    static GameObject Make(string name, string tag, float x, float y, float width = 1, float height = 1, bool? trigger = null)
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, 0);
        o.transform.localScale = new Vector3(width, height, 1);
        o.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        if (trigger is bool isTrigger) o.AddComponent<BoxCollider2D>().isTrigger = isTrigger;
        return o;
    }

    static GameObject Hidden(string name, float x, float y)
    {
        var o = new GameObject(name);
        o.transform.position = new Vector3(x, y, 0);
        o.SetActive(false);
        return o;
    }

    static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();

    // StartScene, or one layout for Level1 to Level4: the tower end lies past the day enemy, the
    // night enemy, a door, a DarkWall (gone at night), a LightWall (there at night) and a step.
    static void Build(string scene)
    {
        var light = Make("Light", "Untagged", 0, 0);
        light.AddComponent<AudioSource>();
        var wave = light.AddComponent<WaveChange>();
        wave.day = true;
        Make("DarkWall", "DarkWall", 25, 3, 1, 6, false);
        Make("LightWall", "LightWall", 32, 3, 1, 6, false);
        if (scene == "StartScene")
        {
            wave.StartScreen = true;
            var music = new GameObject("Music");
            music.AddComponent<AudioSource>().Play();
            music.AddComponent<Sound>();
            return;
        }
        Make("Ground", "Untagged", 21, -0.5f, 58, 1, false);
        Make("Floor", "Untagged", 21, 0, 58, 0.1f, true);
        Make("Step", "Untagged", 38, 0.5f, 2, 1, false);
        Make("TowerEnd", "TowerEnd", 45, 2, 1, 4, true);
        var door = Make("Door", "Untagged", 20, 1.5f, 1, 3, true).AddComponent<DoorMach>();
        (door.Door, door.turnRate, door.finalRot) = (door.gameObject, 5, 90);
        var player = Make("Player", "Player", 0, 0.5f, 1, 1, false);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<AudioSource>();
        var move = player.AddComponent<Movement>();
        move.level = int.Parse(scene.Substring("Level".Length));
        (move.speed, move.topSpd, move.JumpSpd, move.goToPos) = (5, 5, 8, new Vector3(45, 6, 0));
        (move.walkcycle, move.jumpcycle, move.defaultspr) = (Sprites("walk", 4), Sprites("jump", 2), new Sprite { name = "stand" });
        move.effects = Hidden("ExitEffects", 45, 2);
        move.effects.AddComponent<ParticleSystem>();
        var camera = new GameObject("MainCamera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0.5f, -10);
        camera.AddComponent<CameraScript>();
        foreach (var (x, nocturnal) in new[] { (10f, false), (16f, true) })
        {
            var enemy = Make(nocturnal ? "NightEnemy" : "DayEnemy", "Untagged", x, 0.5f, 1, 1, true);
            enemy.GetComponent<SpriteRenderer>().color = nocturnal ? new Color(0.3f, 0.3f, 1) : new Color(1, 0.5f, 0);
            enemy.AddComponent<AudioSource>().Play();
            var e = enemy.AddComponent<EnemyBehav>();
            (e.Noctural, e.EndPos, e.speed, e.light, e.effects) = (nocturnal, x - 3, 2, light, Hidden("DeathEffects", x, 1));
        }
    }

    // The screen as text: each active object and what a player would see or hear of it.
    static void Show()
    {
        Console.WriteLine($"== {SceneManager.activeScene}  t {Time.time:0.00}s");
        foreach (var o in PlayerLoop.objects.Where(o => o.activeSelf))
        {
            var t = o.transform;
            var s = $"{o.name} at ({t.position.x:0.##}, {t.position.y:0.##}{(t.position.z != 0 ? $", {t.position.z:0.##}" : "")})";
            if (t.localScale != new Vector3(1, 1, 1)) s += $" scale ({t.localScale.x:0.##}, {t.localScale.y:0.##})";
            if (t.rotation.y != 0) s += " mirrored, facing left";
            else if (t.rotation.z != 0) s += $" turned {Math.Atan2(t.rotation.z, t.rotation.w) * 360 / Math.PI:0}°";
            if (o.GetComponent<SpriteRenderer>() is { } r)
                s += $" | {(r.enabled ? "shows" : "hides")} {r.sprite?.name} rgba ({r.color.r:0.##}, {r.color.g:0.##}, {r.color.b:0.##}, {r.color.a:0.###})";
            if (o.GetComponent<Rigidbody2D>() is { } b) s += $" | velocity ({b.velocity.x:0.##}, {b.velocity.y:0.##})";
            if (o.GetComponent<Collider2D>() is { } c) s += $" | {(c.isTrigger ? "trigger" : "solid")} {(c.enabled ? "on" : "off")}";
            if (o.GetComponent<AudioSource>() is { } a) s += $" | sound pitch {a.pitch:0.##} range {a.maxDistance} played {a.timesPlayed}x";
            if (o.GetComponent<ParticleSystem>() is { } p) s += $" | particles x speed {p.velocityOverLifetime.x:0.##}";
            Console.WriteLine(s);
        }
    }
}
