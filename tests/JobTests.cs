using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds a small scene with the engine stand-in and steps it through the player loop in
// frames of 1/60 s. Engine state is static, so every test starts from a reset.
public class JobTests
{
    /// <summary>
    /// Set by Light and copied into each enemy by Enemy; an enemy built before any Light gets null.
    /// </summary>
    GameObject light;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test begins with no objects, coroutines
    /// or held keys and with the clock at zero.
    /// </summary>
    public JobTests() => PlayerLoop.Reset();

    static void Run(int frames)
    {
        // With the 0.02 s fixed step, 60 frames hold 50 fixed steps: frame 1 has none, frames 2 to
        // 6 have one each, frame 7 has none again, and so on.
        for (int i = 0; i < frames; i++) PlayerLoop.Step(1 / 60f);
    }

    /// <summary>
    /// Rounds up to whole frames: 0.5 s is 30 frames and 2 s is 120.
    /// </summary>
    static void Seconds(float seconds) => Run((int)Math.Ceiling(seconds * 60));

    // Holds Q for one frame and releases it in the next.
    static void PressQ(float frame = 1 / 60f)
    {
        // GetButtonUp compares with the keys held in the frame before, so the release is seen only
        // in the second Step; the frame length lets a test keep both steps short.
        Input.buttons.Add("Q");
        PlayerLoop.Step(frame);
        Input.buttons.Clear();
        PlayerLoop.Step(frame);
    }

    /// <summary>
    /// The turn about z in degrees, right only for turns about z: a 90° turn stores z = w ≈ 0.7071,
    /// atan2 gives π/4, and π/4 × 360/π = 90.
    /// </summary>
    static double Angle(GameObject o) => Math.Atan2(o.transform.rotation.z, o.transform.rotation.w) * 360 / Math.PI;

    /// <summary>
    /// The collider is the whole width × height box centred on the position; no sprite or body is
    /// added.
    /// </summary>
    static GameObject Box(string name, string tag, float x, float y, bool trigger, float width = 1, float height = 1)
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, 0);
        o.transform.localScale = new Vector3(width, height, 1);
        o.AddComponent<BoxCollider2D>().isTrigger = trigger;
        return o;
    }

    static Movement Player(float x, float y)
    {
        // Solid, so physics pushes it out of solid boxes, and it falls with the body's default
        // gravity scale of 1.
        var player = Box("Player", "Player", x, y, false);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<AudioSource>();
        var move = player.AddComponent<Movement>();
        (move.speed, move.topSpd, move.JumpSpd) = (5, 5, 8);
        move.walkcycle = Enumerable.Range(0, 3).Select(i => new Sprite { name = "walk" + i }).ToArray();
        move.jumpcycle = new[] { new Sprite { name = "jump0" }, new Sprite { name = "jump1" } };
        move.defaultspr = new Sprite { name = "idle" };
        move.effects = new GameObject("ExitEffects");
        move.effects.AddComponent<ParticleSystem>();
        move.effects.SetActive(false);
        return move;
    }

    WaveChange Light(bool startScreen = false)
    {
        light = new GameObject("Light");
        light.AddComponent<SpriteRenderer>();
        light.AddComponent<AudioSource>();
        var wave = light.AddComponent<WaveChange>();
        (wave.day, wave.StartScreen) = (true, startScreen);
        return wave;
    }

    // Ground with a thin trigger floor on top, the camera at x 0, the light, and the player standing at x 0.
    Movement Level()
    {
        // The ground's top is at y 0, and the 1-high player sits on it at y 0.5. The first fixed
        // step drops the player by 9.81 × 0.02 × 0.02 ≈ 0.0039; that overlap is smaller than the
        // 50.5 across, so the player is pushed back up and its vertical speed is zeroed. The
        // 0.1-thick floor spans y −0.05 to 0.05 and overlaps the player's foot by 0.05, giving
        // trigger messages on each fixed step.
        Box("Ground", "Untagged", 0, -0.5f, false, 100, 1);
        Box("Floor", "Untagged", 0, 0, true, 100, 0.1f);
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0.5f, -10);
        camera.AddComponent<CameraScript>();
        Light();
        return Player(0, 0.5f);
    }

    EnemyBehav Enemy(float x, bool nocturnal, float endPos, float speed)
    {
        // A trigger, so it never pushes the player; contact shows only through trigger messages.
        var enemy = Box("Enemy", "Untagged", x, 0.5f, true);
        enemy.AddComponent<SpriteRenderer>().color = new Color(1, 0, 0);
        enemy.AddComponent<AudioSource>();
        var e = enemy.AddComponent<EnemyBehav>();
        (e.Noctural, e.EndPos, e.speed, e.light) = (nocturnal, endPos, speed, light);
        e.effects = new GameObject("DeathEffects");
        e.effects.SetActive(false);
        return e;
    }

    /// <summary>
    /// The four things the phase tests compare for an enemy; Color has no equality of its own, so
    /// Assert.Equal compares the four floats exactly.
    /// </summary>
    static (bool, Color, float, float) Looks(EnemyBehav e) => (e.GetComponent<BoxCollider2D>().enabled,
        e.GetComponent<SpriteRenderer>().color, e.GetComponent<AudioSource>().pitch, e.GetComponent<AudioSource>().maxDistance);

    static DoorMach Door(float x)
    {
        // The Door field points at the trigger's own object, so the turn is applied to the box the
        // player touches; Overlap ignores rotation, so the turned box still collides by its scale
        // alone.
        var door = Box("Door", "Untagged", x, 1.5f, true, 1, 3).AddComponent<DoorMach>();
        (door.Door, door.turnRate, door.finalRot) = (door.gameObject, 5, 90);
        return door;
    }

    static Movement ReachTowerEnd(int level)
    {
        var move = Player(0, 0.5f);
        move.level = level;
        move.goToPos = new Vector3(10, 5.5f, 0);
        // Overlaps the player at (0, 0.5) by 0.5 across and 1 up. Run(2) gives Start in frame 1
        // and the first fixed step, with its trigger message, in frame 2. With no ground the
        // player has already fallen a little by then, so callers read its position rather than
        // assume y 0.5.
        Box("TowerEnd", "TowerEnd", 0.5f, 0.5f, true);
        Run(2);
        return move;
    }

    [Fact]
    public void CameraKeepsPlayerYAndFollowsXOnlyRightOfItsStart()
    {
        var player = Level().transform;
        var camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
        Run(1);
        player.position = new Vector3(-3, 4, 0);
        Run(1);
        // The player was moved left of the camera's start at x 0, so x stays 0; y is read back
        // because the player falls during the frame.
        Assert.Equal(new Vector3(0, player.position.y, -10), camera.position);
        player.position = new Vector3(6, 0.5f, 0);
        Run(1);
        Assert.Equal(new Vector3(6, player.position.y, -10), camera.position);
    }

    [Fact]
    public void FirstTouchShrinksTheTriggerAndTheDoorTurnsToFinalRot()
    {
        var player = Level().transform;
        var door = Door(3);
        var uneven = Door(3);
        uneven.turnRate = 7;
        Run(1);
        player.position = new Vector3(3, 0.5f, 0);
        Run(1);
        // After one touching frame the 1 × 3 trigger is 0.3 wide and 1.5 high.
        Assert.Equal(new Vector3(0.3f, 1.5f, 1), door.transform.localScale);
        Run(10);
        Assert.Equal(25, door.currentRot);
        Run(30);
        Assert.Equal(90, door.currentRot);
        Assert.Equal(90, Angle(door.Door), 2);
        // 90 / 7 is not whole, so the uneven door checks that the turn still ends at finalRot.
        Assert.Equal(90, Angle(uneven.Door), 2);
    }

    [Fact]
    public void DoorTriggerIsNotHalvedTwice()
    {
        var player = Level().transform;
        var door = Door(3);
        door.turnRate = 7;
        // Touching, leaving and touching again gives a second OnTriggerEnter2D, because touching
        // keeps only pairs that overlapped in the last fixed step; at x −3 the player is clear of
        // the 0.3-wide door.
        foreach (var x in new[] { 3f, -3f, 3f })
        {
            player.position = new Vector3(x, 0.5f, 0);
            Run(40);
        }
        Assert.Equal(1.5f, door.transform.localScale.y);
    }

    [Fact]
    public void EnemiesActOnlyInTheirOwnPhaseAndAreSlowedWhileItChanges()
    {
        Level();
        var day = Enemy(10, false, 8, 2);
        var night = Enemy(20, true, 18, 2);
        Run(30);
        // By day the night enemy is expected to be off: no collider, grey, pitch 0.25, range 3,
        // and not moving from x 20.
        Assert.Equal((false, new Color(0.68f, 0.68f, 0.68f), 0.25f, 3f), Looks(night));
        Assert.Equal(20, night.transform.position.x);
        Assert.NotEqual(10, day.transform.position.x);
        Assert.InRange(day.transform.position.x, 7.9f, 10.1f);
        PressQ();
        Run(2);
        // Two frames after Q is released, while the change runs, the night enemy is on and both
        // enemies play at pitch 1.5.
        Assert.Equal((true, new Color(1, 0, 0), 1.5f, 15f), Looks(night));
        Assert.Equal(1.5f, day.GetComponent<AudioSource>().pitch);
        Seconds(2.5f);
        // 2.5 s later the change is over: the night enemy is back at pitch 1, and the day enemy
        // has the off look.
        Assert.Equal((true, new Color(1, 0, 0), 1f, 15f), Looks(night));
        Assert.Equal((false, new Color(0.68f, 0.68f, 0.68f), 0.25f, 3f), Looks(day));
        Assert.InRange(night.transform.position.x, 17.9f, 19.9f);
    }

    [Fact]
    public void EnemyOutOfPhaseIsHarmlessButKillsWhileThePhaseChanges()
    {
        var move = Level();
        // Speed 0 keeps the enemy at x 3, so only the phase decides whether touching it kills.
        Enemy(3, true, 1, 0);
        Run(2);
        move.transform.position = new Vector3(3, 0.5f, 0);
        Run(10);
        Assert.True(move.enabled);
        PressQ();
        Run(2);
        Assert.False(move.enabled);
    }

    [Fact]
    public void TouchingAnActiveEnemyKillsAndTheLevelStartRespawnsTwoSecondsLater()
    {
        var move = Level();
        var enemy = Enemy(3, false, 2, 0);
        var camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
        Run(1);
        move.transform.position = new Vector3(3, 0.5f, 0);
        Run(1);
        // A kill stops the body, hides the player, disables Movement and plays one sound; the
        // camera stays at x 3, where the player died.
        Assert.Equal(new Vector2(0, 0), move.GetComponent<Rigidbody2D>().velocity);
        Assert.False(move.GetComponent<SpriteRenderer>().enabled);
        Assert.False(move.enabled);
        Assert.True(enemy.effects.activeSelf);
        Assert.Equal(1, move.GetComponent<AudioSource>().timesPlayed);
        Assert.Equal(3, camera.position.x);
        // The respawn check allows y within 0.01 of 0.5, since gravity and the ground push keep
        // nudging it.
        Seconds(2.1f);
        Assert.Equal(0, move.transform.position.x);
        Assert.InRange(move.transform.position.y, 0.49f, 0.51f);
        Assert.True(move.GetComponent<SpriteRenderer>().enabled);
        Assert.True(move.enabled);
        Assert.False(enemy.effects.activeSelf);
        Assert.Equal(0, camera.position.x);
    }

    [Fact]
    public void RunFacesThePlayerStepsTheWalkSpritesAndStopsAtOnce()
    {
        var move = Level();
        var body = move.GetComponent<Rigidbody2D>();
        var sprite = move.GetComponent<SpriteRenderer>();
        Input.axes["Horizontal"] = 1;
        Run(7);
        // Seven frames are enough to reach topSpd 5.
        Assert.Equal(5, body.velocity.x);
        // The rotation is compared field by field and exactly, so these raw values are expected
        // rather than any equal turn.
        Assert.Equal(new Quaternion(0, 0, 0, 0), move.transform.rotation);
        Assert.Equal("walk0", sprite.sprite.name);
        Run(7);
        Assert.Equal("walk1", sprite.sprite.name);
        Input.axes["Horizontal"] = -1;
        Run(1);
        Assert.Equal(-5, body.velocity.x);
        Assert.Equal(new Quaternion(0, -180, 0, 0), move.transform.rotation);
        Input.axes["Horizontal"] = 0;
        Run(1);
        Assert.Equal(0, body.velocity.x);
        Run(10);
        Assert.Equal("idle", sprite.sprite.name);
    }

    [Fact]
    public void JumpOnceShowJumpSpritesLandAndHoldAFallNearFallSpd()
    {
        var move = Level();
        var body = move.GetComponent<Rigidbody2D>();
        var sprite = move.GetComponent<SpriteRenderer>();
        Run(1);
        Input.axes["Jump"] = 1;
        Run(1);
        Assert.Equal(8, body.velocity.y);
        Assert.Equal("jump0", sprite.sprite.name);
        Run(70);
        // After 70 frames, with Jump still held, the speed lies between −4 and −2.
        Assert.InRange(body.velocity.y, -4f, -2f);
        Assert.Equal("jump1", sprite.sprite.name);
        Input.axes["Jump"] = 0;
        Run(60);
        Assert.Equal(0, body.velocity.y);
        Assert.False(move.jumped);
        move.transform.position = new Vector3(200, 0.5f, 0);
        // Past x 50 there is no ground: 300 frames hold 250 fixed steps, so an unchecked fall
        // would reach 250 × −0.1962 ≈ −49, and the range −19.2 to −18 expects it held far above
        // that.
        Run(300);
        Assert.InRange(body.velocity.y, -19.2f, -18f);
    }

    [Fact]
    public void JumpIsBlockedUntilATriggerThatIsNoWallOrGameController()
    {
        var move = Player(0, 0);
        var body = move.GetComponent<Rigidbody2D>();
        // Without gravity, the vertical speed from a jump stays as it is, so a second jump adds to
        // it: 8 with only the wall and GameController boxes, 8 + 8 = 16 once the untagged Ledge is
        // there. The 10 × 10 boxes still surround the player, which rises under 1 in these frames.
        body.gravityScale = 0;
        foreach (var tag in new[] { "DarkWall", "LightWall", "GameController" }) Box(tag, tag, 0, 0, true, 10, 10);
        Input.axes["Jump"] = 1;
        Run(5);
        Assert.Equal(8, body.velocity.y);
        Box("Ledge", "Untagged", 0, 0, true, 10, 10);
        Run(1);
        Assert.Equal(16, body.velocity.y);
    }

    [Fact]
    public void TowerEndFreezesAndHidesThePlayerTurnsTheParticlesAndLoadsTheNextLevel()
    {
        var move = ReachTowerEnd(1);
        var body = move.GetComponent<Rigidbody2D>();
        var at = move.transform.position;
        Assert.False(move.enabled);
        Assert.Equal(0, body.gravityScale);
        Assert.Equal(new Vector2(0, 0), body.velocity);
        Assert.False(move.GetComponent<SpriteRenderer>().enabled);
        Assert.True(move.effects.activeSelf);
        // Worked at about (0, 0.5): dy 5 gives a 50° turn, and dx 10 gives 100 / √125 × 1.5 ≈
        // 13.4.
        Assert.Equal((5.5 - at.y) * 10, Angle(move.effects), 2);
        float dx = 10 - at.x, dy = 5.5f - at.y;
        Assert.Equal(dx * dx / Math.Sqrt(dx * dx + dy * dy) * 1.5, move.effects.GetComponent<ParticleSystem>().velocityOverLifetime.x, 3);
        Seconds(1.9f);
        // Reset left the active scene empty, and no load has been carried out by 1.9 s.
        Assert.Equal("", SceneManager.activeScene);
        Seconds(0.2f);
        // No builder is set in these tests, so the loaded scene stays empty.
        Assert.Equal("Level2", SceneManager.activeScene);
    }

    /// <summary>
    /// Level 7 shows that a level past 4 also goes back to StartScene.
    /// </summary>
    [Theory]
    [InlineData(2, "Level3")]
    [InlineData(3, "Level4")]
    [InlineData(4, "StartScene")]
    [InlineData(7, "StartScene")]
    public void WaitSceneLoadsTheSceneAfterEachLevel(int level, string scene)
    {
        ReachTowerEnd(level);
        Seconds(2.1f);
        Assert.Equal(scene, SceneManager.activeScene);
    }

    [Fact]
    public void ReleasingQFadesToNightAndBackSwitchingTheWalls()
    {
        var wave = Light();
        var dark = new GameObject("DarkWall") { tag = "DarkWall" };
        var lit = new GameObject("LightWall") { tag = "LightWall" };
        Run(1);
        // These walls have no collider, so only activeSelf shows which one the phase keeps; by
        // day, after the first frame, the LightWall is off.
        Assert.False(lit.activeSelf);
        // Released in a frame too short for a fixed step.
        PressQ(0.005f);
        Assert.True(wave.changing);
        Assert.False(wave.day);
        Assert.True(lit.activeSelf && dark.activeSelf);
        // Right after the release, the light's alpha is 0.75. Half a second later transparent is
        // 0.5625, which is 0.75², and the next test sees 0.421875, which is 0.75³, after a second.
        Assert.Equal(0.75f, light.GetComponent<SpriteRenderer>().color.a);
        Seconds(0.5f);
        Assert.Equal(0.5625f, wave.transparent);
        Seconds(1.5f);
        Assert.Equal(0, wave.transparent);
        Assert.False(wave.changing || dark.activeSelf);
        // Five plays of the light's sound over the two seconds of change.
        Assert.Equal(5, light.GetComponent<AudioSource>().timesPlayed);
        Seconds(0.5f);
        PressQ();
        Assert.True(wave.day && dark.activeSelf && lit.activeSelf);
        Assert.Equal(0.085f, wave.transparent);
        Seconds(2);
        Assert.Equal(1, light.GetComponent<SpriteRenderer>().color.a);
        Assert.False(lit.activeSelf);
    }

    [Fact]
    public void QIsIgnoredUntilASwitchIsOver()
    {
        var wave = Light();
        PressQ();
        Seconds(1);
        PressQ();
        // The second Q, pressed a second into the change, is ignored, and the fade goes on.
        Assert.Equal(0.421875f, wave.transparent);
        Seconds(1.1f);
        PressQ();
        // A press 1.1 s later still leaves night with transparent 0; only the press after another
        // 0.5 s turns it back to day.
        Assert.False(wave.day);
        Assert.Equal(0, wave.transparent);
        Seconds(0.5f);
        PressQ();
        Assert.True(wave.day);
    }

    [Fact]
    public void StartScreenSwitchesDayAndNightByItself()
    {
        var wave = Light(startScreen: true);
        Run(1);
        // With no key pressed, the start screen is at night after one frame and changes again
        // within each 2.6 s wait.
        Assert.False(wave.day);
        Seconds(2.6f);
        Assert.True(wave.day);
        Seconds(2.6f);
        Assert.False(wave.day);
    }

    [Fact]
    public void StartButtonLoadsLevel1()
    {
        // The load waits for the end of the next Step, so Run(1) is needed before the check.
        Light(startScreen: true).levelStart();
        Run(1);
        Assert.Equal("Level1", SceneManager.activeScene);
    }

    [Fact]
    public void ExitButtonQuits()
    {
        // Quit only sets a flag, so no frame is needed.
        Light(startScreen: true).Exit();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MusicObjectSurvivesSceneLoads()
    {
        var music = new GameObject("Music");
        music.AddComponent<AudioSource>().Play();
        music.AddComponent<Sound>();
        Light(startScreen: true).levelStart();
        Run(1);
        // Only kept objects survive a load; the light is removed and no builder adds anything, so
        // the music object is the only one left, and it has not played again.
        Assert.Equal(new[] { music }, PlayerLoop.objects);
        Assert.Equal(1, music.GetComponent<AudioSource>().timesPlayed);
    }
}
