// One short test for each job of ../shared/JOBS.md, through example/'s scenes and the stand-in's frame step; then the rules they rest on.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Jobs
{
    /// <summary>
    /// Created fresh for each test, since xUnit builds a new class instance per test, so the line
    /// counts from Said cover only the current test.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public Jobs()
    {
        // Console output is process-wide. The assertions on lines such as "sound kick" read what
        // the frame steps print into this writer.
        System.Console.SetOut(output);
        Scenes.Register();
    }

    /// <summary>
    /// Seeding Random with 1 before each load makes the maze layout and enemy placement repeat from
    /// run to run. That is what lets tests assert exact floor ranges and enemy positions.
    /// Difficulty is set before Engine.Load so the scene is built at that level.
    /// </summary>
    static void Load(string scene, int level = 1)
    {
        UnityEngine.Random.InitState(1);
        DinoGame.difficulty = level;
        Engine.Load(scene);
    }

    /// <summary>
    /// Each call advances the given number of frames at a fixed 1/60 s, so 60 frames is one second.
    /// The same keys are held on every one of those frames. A press is therefore written as Run(1,
    /// key) followed by a call without that key, which releases it.
    /// </summary>
    static void Run(int frames, params KeyCode[] keys)
    {
        Input.ResetInputAxes();
        for (int i = 0; i < frames; i++) Engine.Step(1f / 60f, keys);
    }

    // A level built, with the player aiming at its start.
    static PlayerControl Level(int level = 1)
    {
        // One second of frames lets the maze finish growing; MazeGeneration shows only one floor
        // exists after the first frame.
        Load("Play", level);
        Run(60);
        return GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
    }

    /// <summary>
    /// Compares whole trimmed lines, so a printed "sound kick" counts once. Trimming also drops a
    /// trailing '\r' left when splitting Windows newlines on '\n'.
    /// </summary>
    int Said(string line) => output.ToString().Split('\n').Count(l => l.Trim() == line);
    /// <summary>
    /// Keeps Engine.objects order, so index [0] is the first matching enemy in that list.
    /// </summary>
    static Enemy[] Enemies(string id) => Engine.objects.Select(o => o.GetComponent<Enemy>()).Where(e => e != null && e.id == id).ToArray();
    static int Dust() => Engine.objects.Count(o => o.GetComponent<Particle>() != null);
    static Vector2 Velocity(Component c) => c.GetComponent<Rigidbody2D>().velocity;
    /// <summary>
    /// Folds from Vector3.zero and replaces the best only when the comparison is strictly true, so
    /// ties keep the earlier floor. For floors at x = -4, 2, 6, (x &lt; best) returns -4 and (x
    /// &gt; best) returns 6.
    /// </summary>
    static Vector3 Floor(System.Func<float, float, bool> before) =>
        GameObject.FindGameObjectsWithTag("Floor").Select(o => o.transform.position).Aggregate(Vector3.zero, (best, p) => before(p.x, best.x) ? p : best);

    [Fact]
    public void TitleMenu()
    {
        Load("Menu");
        Text instructions = GameObject.Find("Instructions").GetComponent<Text>();
        // The instructions text is still shown after 44 frames and hidden two frames later.
        Run(44);
        Assert.True(instructions.enabled);
        Run(2);
        Assert.False(instructions.enabled);
        Run(30);
        Assert.Equal(1f, DinoGame.currentInstance.music.volume);
        // Two separate one-frame presses: the first is expected to print "sound begin" and the
        // second "sound lose".
        Run(1, KeyCode.Space);
        Run(1, KeyCode.Space);
        Assert.Equal((1, 1), (Said("sound begin"), Said("sound lose")));
        // The scene stays Menu for 59 more frames and has switched to Play within the next two.
        Run(59);
        Assert.Equal("Menu", Engine.scene);
        Run(2);
        Assert.Equal("Play", Engine.scene);
        Load("Menu");
        Run(1, KeyCode.Escape);
        Assert.True(Application.quit);
        // Application.quit is static, so it is cleared here to keep it from reaching later tests.
        Application.quit = false;
    }

    [Fact]
    public void MazeGeneration()
    {
        Load("Play");
        Run(1);
        Assert.Single(GameObject.FindGameObjectsWithTag("Floor"));
        Run(59);
        int floors = GameObject.FindGameObjectsWithTag("Floor").Length;
        Assert.InRange(floors, 11, 14);
        // A zero direction and zero distance make CircleCast a plain overlap test of radius 0.25,
        // limited to the Floor layer bit. No tile cover may sit on a floor.
        Assert.All(GameObject.FindGameObjectsWithTag("Tile Cover"), cover =>
            Assert.False(Physics2D.CircleCast(cover.transform.position, 0.25f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Floor"))));
        // The Win object must sit on the leftmost floor and the Finish on the rightmost, with the
        // player one unit left of the Finish.
        Vector3 left = Floor((x, best) => x < best), right = Floor((x, best) => x > best);
        Assert.Equal(left, Engine.objects.Single(o => o.layer == LayerMask.NameToLayer("Win")).transform.position);
        Assert.Equal(right, GameObject.FindWithTag("Finish").transform.position);
        Vector3 player = GameObject.FindWithTag("Player").transform.position;
        Assert.Equal((right.x - 1f, right.y), (player.x, player.y));
        Enemy[] slimes = Enemies("Slime");
        Assert.Equal(2, slimes.Length);
        // Each of the two slimes must start more than 6 units from the rightmost floor.
        Assert.All(slimes, slime => Assert.True(Vector2.Distance(slime.transform.position, right) > 6f));
        Run(60);
        Assert.Equal(new Vector3(12f, 12f, 1f), GameObject.Find("Mask").transform.localScale);
    }

    [Fact]
    public void LevelDisplay()
    {
        Level(13);
        // Level 13 is shown as the sprites "1" and "2".
        Assert.Equal(("1", "2"), (DinoGame.currentInstance.tens.sprite.name, DinoGame.currentInstance.ones.sprite.name));
    }

    [Fact]
    public void Walking()
    {
        PlayerControl player = Level();
        // Space pressed for one frame, then released; the kick animation is playing on the
        // following frame.
        Run(1, KeyCode.Space);
        Run(1);
        Assert.Equal("Player_Kick", player.anim.state);
        Run(29);
        Vector3 start = player.transform.position;
        Run(30, KeyCode.LeftArrow);
        Assert.True(player.transform.position.x < start.x - 0.5f);
        Assert.True(player.rend.flipX);
        Assert.Equal("Player_Run", player.anim.state);
        Assert.True(Dust() > 0);
        // Holding W and D moves diagonally, yet the speed must stay between 2.9 and 3.001. Moving
        // right also clears flipX.
        Run(60, KeyCode.W, KeyCode.D);
        Assert.False(player.rend.flipX);
        Assert.InRange(player.phys.velocity.magnitude, 2.9f, 3.001f);
        Run(60);
        Assert.Equal("Player_Idle", player.anim.state);
    }

    [Fact]
    public void AimAndKick()
    {
        PlayerControl player = Level();
        SpriteRenderer arrow = player.transform.GetChild(0).GetComponent<SpriteRenderer>();
        // Until the first kick, DinoGame.deltaTime is 0 and slime animations run at speed 0.
        Assert.Equal(0f, DinoGame.deltaTime);
        Assert.Equal(0f, Enemies("Slime")[0].anim.speed);
        // The aim arrow shows while a direction is held and hides on the next frame without keys.
        Run(1, KeyCode.A);
        Assert.True(arrow.enabled);
        Assert.Equal("left", arrow.sprite.name);
        Run(1);
        Assert.False(arrow.enabled);
        Run(1, KeyCode.A, KeyCode.Space);
        // Kicking with A held sends the head at about -6 on x and exactly 0 on y, once x is
        // rounded to one decimal.
        Assert.Equal((-6f, 0f), (System.MathF.Round(player.headMovement.x, 1), player.headMovement.y));
        Assert.Equal(1, Said("sound kick"));
        Assert.Equal(1f, DinoGame.deltaTime);
        // One frame after the kick, the camera's local position no longer equals cameraPos at z =
        // -10.
        Vector3 camera = DinoGame.currentInstance.cameraPos + new Vector3(0f, 0f, -10f);
        Run(1);
        Assert.NotEqual(camera, Camera.main.transform.localPosition);
    }

    [Fact]
    public void HeadFlight()
    {
        PlayerControl player = Level();
        Vector3 start = player.head.position;
        Run(1, KeyCode.LeftArrow, KeyCode.Space);
        Run(30);
        Assert.True(player.head.position.x < start.x - 1f);
        // After 30 frames the head has gone more than one unit left and its speed lies between 0.1
        // and 5.7. The camera has followed it by more than half a unit.
        Assert.InRange(player.headMovement.magnitude, 0.1f, 5.7f);
        Assert.True(player.head.GetComponent<SpriteRenderer>().flipX);
        Assert.True(DinoGame.currentInstance.cameraPos.x < start.x - 0.5f);
    }

    [Fact]
    public void WinAndLose()
    {
        PlayerControl player = Level();
        Run(1, KeyCode.Space);
        // Placing the head on the Win object counts as a win on the next frame: difficulty rises
        // from 1 to 2, the title becomes "win" and the win sound plays.
        player.head.position = Engine.objects.Single(o => o.layer == LayerMask.NameToLayer("Win")).transform.position;
        Run(1);
        Assert.Equal(2, DinoGame.difficulty);
        Assert.Equal("win", DinoGame.currentInstance.title.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Said("sound win"));
        Run(160);
        Assert.Equal(2, Said("scene Play"));
        // The reload creates new objects, so after another second the player is looked up again.
        Run(60);
        player = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        Assert.Equal("1", DinoGame.currentInstance.ones.sprite.name);
        Run(1, KeyCode.Space);
        // The Finish is at the rightmost floor, where the level starts. Sending the head there
        // loses: difficulty returns to 1 and the title becomes "lose".
        player.head.position = GameObject.FindWithTag("Finish").transform.position;
        Run(1);
        Assert.Equal(1, DinoGame.difficulty);
        Assert.Equal("lose", DinoGame.currentInstance.title.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(1, Said("sound lose"));
    }

    [Fact]
    public void SlimeWalk()
    {
        Level();
        Run(1, KeyCode.Space);
        Run(10);
        Enemy slime = Enemies("Slime")[0];
        Vector2 way = Velocity(slime);
        // The slime moves along one axis only, at a speed above 0.1.
        Assert.True(way.magnitude > 0.1f && (way.x == 0f || way.y == 0f));
        way = new Vector2(System.Math.Sign(way.x), System.Math.Sign(way.y));
        // Puts the slime near the edge it is heading for: x = ±10.8 at y = 5, or y = ±4.8 at x =
        // 10.8. For a slime moving right, (1, 0) gives (10.8, 5, 0). Thirty frames later its
        // velocity must point back by more than 0.5 along that axis.
        slime.transform.position = way.x != 0f ? new Vector3(way.x * 10.8f, 5f, 0f) : new Vector3(10.8f, way.y * 4.8f, 0f);
        Run(30);
        Vector2 back = Velocity(slime);
        Assert.True(back.x * way.x + back.y * way.y < -0.5f);
    }

    [Fact]
    public void GoblinChase()
    {
        PlayerControl player = Level(2);
        Enemy goblin = Enemies("Goblin").Single();
        // The goblin starts one unit below the head.
        goblin.transform.position = player.head.position - new Vector3(0f, 1f, 0f);
        Run(1, KeyCode.Space);
        // It stays still through the kick frame and the next 25 frames. Within the following 60
        // frames it either moves upward or has caused a second kick sound.
        Run(25);
        Assert.Equal(Vector2.zero, Velocity(goblin));
        Run(60);
        Assert.True(Velocity(goblin).y > 0.5f || Said("sound kick") > 1);
    }

    [Fact]
    public void CyclopsChase()
    {
        PlayerControl player = Level(4);
        Enemy cyclops = Enemies("Cyclops").Single();
        // The cyclops starts 2.4 units right of the player. After 151 frames it must be 1 to 1.5
        // units away and almost stopped.
        cyclops.transform.position = player.transform.position + new Vector3(2.4f, 0f, 0f);
        Run(1, KeyCode.Space);
        Run(150);
        float distance = Vector2.Distance(cyclops.transform.position, player.transform.position);
        Assert.InRange(distance, 1f, 1.5f);
        Assert.True(Velocity(cyclops).magnitude < 0.05f);
    }

    [Fact]
    public void EnemyKick()
    {
        PlayerControl player = Level();
        Run(1, KeyCode.Space);
        Enemy slime = Enemies("Slime")[0];
        slime.transform.position = player.head.position;
        Run(1);
        Vector2 toGoal = GameObject.FindWithTag("Finish").transform.position - player.head.position;
        // Dividing the dot product by toGoal.magnitude gives the head's speed toward the Finish.
        // That speed must lie between 3.9 and 4, one frame after a slime touches the head.
        Assert.InRange(player.headMovement.x * toGoal.x + player.headMovement.y * toGoal.y, 3.9f * toGoal.magnitude, 4f * toGoal.magnitude);
        Assert.Equal(2, Said("sound kick"));
        Run(1);
        Assert.Equal("Slime_Kick", slime.anim.state);
        Run(1, KeyCode.R);
        Run(60);
        // After R and one more second, the slime held here must be nearly at rest.
        Assert.True(Velocity(slime).magnitude < 0.01f);
    }

    [Fact]
    public void DustPuff()
    {
        Load("Platformer");
        // Spawns the platformer character's dust prefab at the origin.
        Transform puff = Object.Instantiate(GameObject.Find("Character").GetComponent<PlatformerControl>().dust, Vector3.zero, Quaternion.identity);
        Run(1);
        Rigidbody2D body = puff.GetComponent<Rigidbody2D>();
        Vector3 up = puff.up;
        // Its velocity along its own up axis is between 0.19 and 0.2, and it spins. By frame 15
        // its x scale is about 0.5.
        Assert.InRange(body.velocity.x * up.x + body.velocity.y * up.y, 0.19f, 0.2f);
        Assert.NotEqual(0f, body.angularVelocity);
        Run(14);
        Assert.InRange(puff.localScale.x, 0.45f, 0.55f);
        Run(15);
        // A destroyed Unity object compares as false, so the puff is gone within 30 frames.
        Assert.False(puff);
    }

    [Fact]
    public void DepthOrder()
    {
        PlayerControl player = Level();
        player.GetComponent<Depth>().offset = 0.5f;
        player.transform.position = new Vector3(1f, -3f, 7f);
        Run(1);
        // The z of 7 is overwritten to 0.47 from the offset of 0.5 and y = -3.
        Assert.Equal(0.47f, player.transform.position.z, 0.0001f);
    }

    [Fact]
    public void ScreenShakeAndSound()
    {
        Load("Menu");
        Run(1);
        DinoGame game = DinoGame.currentInstance;
        // Two shakes in a row; the largest offset over ten frames is between 0.1 and 0.5. After 30
        // more frames the camera is back at exactly (0, 0, -10).
        game.ShakeScreen(0.5f);
        game.ShakeScreen(0.1f);
        float largest = 0f;
        for (int i = 0; i < 10; i++)
        {
            Run(1);
            largest = System.Math.Max(largest, (game.transform.position - new Vector3(0f, 0f, -10f)).magnitude);
        }
        Assert.InRange(largest, 0.1f, 0.5f);
        Run(30);
        Assert.Equal(new Vector3(0f, 0f, -10f), game.transform.position);
        // This Menu load had no Space press, so this call alone accounts for the single "sound
        // begin".
        DinoGame.PlaySound(game.begin, 1f);
        Assert.Equal(1, Said("sound begin"));
    }

    [Fact]
    public void Platformer()
    {
        Load("Platformer");
        GameObject character = GameObject.Find("Character");
        Animator anim = character.GetComponent<Animator>();
        // After 45 frames the character has landed, with y between -0.15 and 0, is idle and has
        // made three dust particles.
        Run(45);
        Assert.Equal("Player_Idle", anim.state);
        Assert.InRange(character.transform.position.y, -0.15f, 0f);
        Assert.Equal(3, Dust());
        Run(90, KeyCode.RightArrow);
        Assert.InRange(character.transform.position.x, 3f, 3.25f);
        // A jump shows "Player_Jump" after 10 frames, "Player_Fall" after 30 more and
        // "Player_Idle" once landed.
        Run(1, KeyCode.Space);
        Run(10);
        Assert.Equal("Player_Jump", anim.state);
        Run(30);
        Assert.Equal("Player_Fall", anim.state);
        Run(30);
        Assert.Equal("Player_Idle", anim.state);
        Run(120, KeyCode.LeftArrow);
        Assert.True(character.GetComponent<SpriteRenderer>().flipX);
        float top = 0f;
        // One frame of Z lifts the character to a peak between 0.5 and 1.1 within 30 frames.
        Run(1, KeyCode.Z);
        for (int i = 0; i < 30; i++)
        {
            Run(1);
            top = System.Math.Max(top, character.transform.position.y);
        }
        Assert.InRange(top, 0.5f, 1.1f);
        // With hp set to 0, holding right no longer moves the character.
        character.GetComponent<PlatformerControl>().hp = 0;
        Vector3 still = character.transform.position;
        Run(30, KeyCode.RightArrow);
        Assert.Equal(still, character.transform.position);
    }

    [Fact]
    public void EnemyCountsByLevel()
    {
        Level(6);
        // Level 6 builds 5 slimes, 3 goblins and 2 cyclopes.
        Assert.Equal((5, 3, 2), (Enemies("Slime").Length, Enemies("Goblin").Length, Enemies("Cyclops").Length));
    }

    [Fact]
    public void ArrowForEachDirection()
    {
        PlayerControl player = Level();
        SpriteRenderer arrow = player.transform.GetChild(0).GetComponent<SpriteRenderer>();
        var ways = new (string, KeyCode[])[]
        {
            ("up", new[] { KeyCode.W }), ("up left", new[] { KeyCode.W, KeyCode.A }), ("left", new[] { KeyCode.A }),
            ("down left", new[] { KeyCode.S, KeyCode.A }), ("down", new[] { KeyCode.S }), ("down right", new[] { KeyCode.S, KeyCode.D }),
            ("right", new[] { KeyCode.D }), ("up right", new[] { KeyCode.W, KeyCode.D }),
        };
        // Each key set is held for one frame with no release between, and the arrow sprite must
        // match each of the eight names in turn.
        foreach ((string name, KeyCode[] keys) in ways)
        {
            Run(1, keys);
            Assert.Equal(name, arrow.sprite.name);
        }
    }

    [Fact]
    public void BounceOffEachSide()
    {
        PlayerControl player = Level();
        Run(1, KeyCode.Space);
        var sides = new[] { (new Vector3(0f, 5.3f, 0f), new Vector2(0f, 3f)), (new Vector3(0f, -5.3f, 0f), new Vector2(0f, -3f)),
            (new Vector3(11.3f, 0f, 0f), new Vector2(3f, 0f)), (new Vector3(-11.3f, 0f, 0f), new Vector2(-3f, 0f)) };
        for (int i = 0; i < sides.Length; i++)
        {
            (Vector3 at, Vector2 toward) = sides[i];
            // The head is placed past one wall and moving outward at speed 3.
            player.head.position = at;
            player.headMovement = toward;
            int dust = Dust();
            Run(1);
            Vector2 after = player.headMovement;
            // The bound is the dot product with a vector of length 3. After one frame the head
            // must come back with a speed of 2.7 to 2.8 along that axis. Each bounce adds one
            // bounce sound and two dust particles, which is why the cumulative count is i + 1.
            Assert.InRange(after.x * toward.x + after.y * toward.y, -2.8f * 3f, -2.7f * 3f);
            Assert.Equal(i + 1, Said("sound bounce"));
            Assert.Equal(dust + 2, Dust());
        }
    }

    [Fact]
    public void NothingMoreOnceGameIsOver()
    {
        PlayerControl player = Level(3);
        // R gives up in the same frame, dropping difficulty from 3 to 1.
        Run(1, KeyCode.R);
        Assert.Equal(1, DinoGame.difficulty);
        Run(1, KeyCode.Space);
        // Reaching Win after giving up brings no win: the title stays "lose", with one lose sound
        // and no win sound.
        player.head.position = Engine.objects.Single(o => o.layer == LayerMask.NameToLayer("Win")).transform.position;
        Run(1);
        Run(1, KeyCode.R);
        Assert.Equal(1, DinoGame.difficulty);
        Assert.Equal("lose", DinoGame.currentInstance.title.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal((1, 0), (Said("sound lose"), Said("sound win")));
    }
}
