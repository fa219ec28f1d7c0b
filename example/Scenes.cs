// The game's scenes, built in code as Unity's scene files would hold them, with blank placeholder sprites and clips.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register has to run before Engine.Load, which looks each builder up by name; Status later finds
/// objects by the names, tags and layers given here, so renaming one here means changing Status
/// too.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // The menu scene is only the camera with menu set to true, and that flag also adds the
        // Instructions text that Status reports on.
        Engine.scenes["Menu"] = () => MainCamera(true);
        Engine.scenes["Play"] = Play;
        Engine.scenes["Platformer"] = Platformer;
    }

    /// <summary>
    /// Placeholder assets carry nothing but a name. Status prints the digit sprites' names, so
    /// digits must hold sprites named 0 to 9 in that order.
    /// </summary>
    static T Blank<T>(string name) where T : Object, new() => new T { name = name };

    /// <summary>
    /// The box is centred on (x, y), and width and height are its full sizes. NameToLayer gives a
    /// layer name seen for the first time the next free number, so layer numbers follow the order
    /// in which names are first used.
    /// </summary>
    static GameObject Box(string name, float x, float y, float width, float height, string layer, bool trigger = false)
    {
        var o = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        o.transform.position = new Vector3(x, y, 0f);
        var box = o.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return o;
    }

    // Prefabs are built at the origin, so a child's place is its local position.
    static GameObject Attach(GameObject child, GameObject parent)
    {
        child.transform.parent = parent.transform;
        return child;
    }

    static Transform Prefab(GameObject o)
    {
        // MakePrefab walks only the children present at the time of the call, so every Attach must
        // come before it; a child added later would stay in the scene.
        Engine.MakePrefab(o);
        return o.transform;
    }

    static DinoGame MainCamera(bool menu)
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var game = camera.AddComponent<DinoGame>();
        game.menu = menu;
        game.largeMask = new GameObject("Mask").transform;
        game.smallMask = new GameObject("Small Mask").transform;
        game.blend = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        game.music = camera.AddComponent<AudioSource>();
        game.begin = Blank<AudioClip>("begin");
        game.lose = Blank<AudioClip>("lose");
        if (menu) new GameObject("Instructions").AddComponent<Text>();
        return game;
    }

    static Transform Dust()
    {
        var dust = new GameObject("Dust");
        dust.AddComponent<Rigidbody2D>();
        var particle = dust.AddComponent<Particle>();
        particle.scale = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        particle.lifeTime = 0.5f;
        particle.force = 1f;
        particle.spin = 5f;
        return Prefab(dust);
    }

    static GameObject Character(string name)
    {
        GameObject o = Box(name, 0f, 0f, 0.5f, 0.5f, "Character");
        o.AddComponent<Rigidbody2D>();
        o.AddComponent<SpriteRenderer>();
        o.AddComponent<Animator>();
        o.AddComponent<Depth>();
        return o;
    }

    static Transform EnemyPrefab(string id, float speed, Transform dust)
    {
        GameObject o = Character(id);
        var enemy = o.AddComponent<Enemy>();
        enemy.id = id;
        enemy.speed = speed;
        enemy.kickStrength = 4f;
        enemy.dust = dust;
        enemy.spawnsDust = id != "Slime";
        Attach(new GameObject("Aim"), o);
        return Prefab(o);
    }

    static void Play()
    {
        DinoGame game = MainCamera(false);
        game.bounce = Blank<AudioClip>("bounce");
        game.kick = Blank<AudioClip>("kick");
        game.win = Blank<AudioClip>("win");
        game.title = new GameObject("Title").AddComponent<SpriteRenderer>().transform;
        game.titleSprites = new[] { Blank<Sprite>("win"), Blank<Sprite>("lose") };
        game.tens = new GameObject("Tens").AddComponent<SpriteRenderer>();
        game.ones = new GameObject("Ones").AddComponent<SpriteRenderer>();
        game.digits = Enumerable.Range(0, 10).Select(i => Blank<Sprite>(i.ToString())).ToArray();

        // The four borders leave an inner field 23 by 11 units. The side walls span x -12.5 to
        // -11.5 and 11.5 to 12.5, and the bottom and top span y -6.5 to -5.5 and 5.5 to 6.5.
        Box("Border", -12f, 0f, 1f, 13f, "Terrain");
        Box("Border", 12f, 0f, 1f, 13f, "Terrain");
        Box("Border", 0f, -6f, 25f, 1f, "Terrain");
        Box("Border", 0f, 6f, 25f, 1f, "Terrain");
        Box("Wall", 0f, 0f, 3f, 3f, "Terrain").tag = "Wall";

        GameObject wall = Box("Wall", 0f, 0f, 3f, 3f, "Terrain");
        wall.tag = "Wall";
        game.wall = Prefab(wall);
        GameObject floor = Box("Floor", 0f, 0f, 3f, 3f, "Floor", true);
        floor.tag = "Floor";
        // Each cover sits 2 units from the floor's centre, half a unit past its 1.5-unit half
        // width. The floor is at the origin, so the world position set here equals the local one.
        foreach (Vector2 side in new[] { new Vector2(2f, 0f), new Vector2(-2f, 0f), new Vector2(0f, 2f), new Vector2(0f, -2f) })
            Attach(new GameObject("Tile Cover") { tag = "Tile Cover" }, floor).transform.position = side;
        game.floor = Prefab(floor);
        // The player's goal is on the Lose layer and tagged Finish; the enemies' goal is on the
        // Win layer and untagged. Status finds their copies by exactly that tag and that layer.
        GameObject playerGoal = Box("Player Goal", 0f, 0f, 1f, 1f, "Lose", true);
        playerGoal.tag = "Finish";
        game.playerGoal = Prefab(playerGoal);
        game.enemyGoal = Prefab(Box("Enemy Goal", 0f, 0f, 1f, 1f, "Win", true));

        Transform dust = Dust();
        GameObject player = Character("Player");
        player.tag = "Player";
        var control = player.AddComponent<PlayerControl>();
        control.speed = 3f;
        control.kickStrength = 6f;
        control.dust = dust;
        // These are nine sprites for eight directions: the names run counter-clockwise from up and
        // end on up again.
        control.arrowSprites = new[] { "up", "up left", "left", "down left", "down", "down right", "right", "up right", "up" }.Select(Blank<Sprite>).ToArray();
        Attach(new GameObject("Arrow"), player).AddComponent<SpriteRenderer>();
        // Box places the head at (0, 0.25) before Attach. With the player at the origin, that is
        // also its local offset, a quarter unit above the player's centre.
        GameObject head = Attach(Box("Head", 0f, 0.25f, 0.5f, 0.5f, "Default", true), player);
        head.tag = "Head";
        head.AddComponent<SpriteRenderer>();
        head.AddComponent<Animator>();
        control.head = head.transform;
        game.player = Prefab(player);

        game.enemies = new[] { EnemyPrefab("Slime", 1f, dust), EnemyPrefab("Goblin", 1.5f, dust), EnemyPrefab("Cyclops", 1.25f, dust) };
    }

    // The character in the air above a floor, with a wall on its right and a low ceiling to its left.
    static void Platformer()
    {
        // The ground's top is at y -0.5. The wall covers x 3.5 to 4.5 from y -1 to 3, and the
        // ceiling covers x -4.5 to -1.5 from y 1.5 to 2.5.
        Box("Ground", 0f, -1f, 20f, 1f, "Terrain");
        Box("Wall", 4f, 1f, 1f, 4f, "Terrain");
        Box("Ceiling", -3f, 2f, 3f, 1f, "Terrain");

        var character = new GameObject("Character");
        character.AddComponent<SpriteRenderer>();
        character.AddComponent<Animator>();
        var control = character.AddComponent<PlatformerControl>();
        control.hp = 1;
        control.speed = 3f;
        control.dust = Dust();
        // Each point gets its position while unparented and is then attached to the character,
        // which is still at the origin, so its local offset equals the given vector.
        Transform[] Points(params Vector2[] at) => at.Select(p => Attach(new GameObject("Point") { transform = { position = p } }, character).transform).ToArray();
        control.wallColliders = Points(new Vector2(-0.3f, 0.2f), new Vector2(-0.3f, -0.2f), new Vector2(0.3f, 0.2f), new Vector2(0.3f, -0.2f));
        control.floorColliders = Points(new Vector2(-0.2f, -0.5f), new Vector2(0.2f, -0.5f), new Vector2(-0.2f, -0.45f), new Vector2(0.2f, -0.45f));
        control.ceilingColliders = Points(new Vector2(-0.2f, 0.5f), new Vector2(0.2f, 0.5f));
        // Moving the character last carries the points with it: the floor point (-0.2, -0.5) ends
        // up at (-0.2, 1.5).
        character.transform.position = new Vector3(0f, 2f, 0f);
    }

    static string At(Vector3 v) => $"({v.x:0.00}, {v.y:0.00})";

    // One line of what the scene shows.
    public static string Status()
    {
        if (Engine.scene == "Menu")
            return "Menu: instructions " + (GameObject.Find("Instructions").GetComponent<Text>().enabled ? "shown" : "hidden");
        if (Engine.scene == "Platformer")
        {
            GameObject character = GameObject.Find("Character");
            return $"Platformer: character {At(character.transform.position)} {character.GetComponent<Animator>().state}";
        }
        GameObject player = GameObject.FindWithTag("Player");
        // FindWithTag searches only scene objects, so the player prefab does not count; until a
        // copy exists, the line says the maze is being built.
        if (!player) return "Play: building the maze";
        DinoGame game = DinoGame.currentInstance;
        Transform head = player.GetComponent<PlayerControl>().head;
        GameObject winGoal = Engine.objects.Find(o => o.layer == LayerMask.NameToLayer("Win"));
        // Level joins the tens and ones sprite names, so sprites 0 and 7 print 07, and a missing
        // sprite prints nothing. A null animator state prints a dash, and time counts as stopped
        // only when DinoGame.deltaTime is exactly 0.
        return $"Play: level {game.tens.sprite?.name}{game.ones.sprite?.name} | player {At(player.transform.position)} {player.GetComponent<Animator>().state ?? "-"}"
            + $" | head {At(head.position)} | {(DinoGame.deltaTime == 0f ? "aiming, time stopped" : "time runs")}"
            + $" | enemies {Engine.objects.Count(o => o.GetComponent<Enemy>() != null)} | win goal {At(winGoal.transform.position)}"
            + $" | own goal {At(GameObject.FindWithTag("Finish").transform.position)}{(game.gameOver ? " | game over" : "")}";
    }
}
