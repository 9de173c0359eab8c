/*
 * Drives the example game headlessly and checks what each command does to scenes, components and
 * physics. Each test calls Begin, which clears statics and PlayerPrefs, seeds Unity's random
 * generator and starts the program. Run then feeds it text commands such as "play", "join", "wait
 * 1" or "1 Shoot", and the asserts inspect objects found with FindObjectsOfType. Because that
 * state lives in statics and PlayerPrefs, the assembly attribute runs tests one at a time, since
 * parallel tests would overwrite each other's state. Helpers like Bow, Dot and Floaters turn
 * transforms into the numbers the asserts compare.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of ../shared/jobs.md, through the example's own scenes, prefabs and commands.
public class JobTests
{
    // Statics start as in a new process of the example.
    static void Reset()
    {
        // Each non-public static field of PlayerDie is set to false so flags from an earlier test
        // don't carry over; the loop relies on every such field being a bool.
        foreach (var used in typeof(PlayerDie).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) used.SetValue(null, false);
        PlayerDie.players = 0;
        PlayerPrefs.DeleteAll();
    }

    static void Begin(int seed, params string[] commands)
    {
        Reset();
        // Seeding before Start makes the random weather, spawn spots and bot choices repeat for a
        // given seed; each test uses its own seed.
        Random.InitState(seed);
        Program.Start();
        Run(commands);
    }

    /// <summary>
    /// Commands run in order and synchronously; "wait" commands are the only way game time passes
    /// between asserts here.
    /// </summary>
    static void Run(params string[] commands) => Array.ForEach(commands, c => Program.Command(c));
    static GameObject[] Players() => All<PlayerInput>().Select(p => p.gameObject).ToArray();
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// The tests treat a boat's forward direction as its local -X axis, so thrust, boosts and shots
    /// are measured along this vector.
    /// </summary>
    static Vector3 Bow(Component c) => -c.transform.right;
    static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    /// <summary>
    /// Displacements come back in GetComponentsInChildren order, so two boats from the same prefab
    /// can be compared floater by floater.
    /// </summary>
    static float[] Floaters(GameObject boat) => boat.GetComponentsInChildren<floater>().Select(f => f.displacement).ToArray();
    /// <summary>
    /// Water height at the object's x and z, used to check that something rides near the surface.
    /// </summary>
    static float Surface(Component c) => WaveManager.instance.GetWaveHeight(c.transform.position.x, c.transform.position.z);
    static int Scene() => SceneManager.GetActiveScene().buildIndex;

    static void Place(GameObject boat, Vector3 position, Quaternion rotation)
    {
        boat.transform.position = position;
        boat.transform.rotation = rotation;
    }

    [Fact]
    public void StartOpensTheMenuReadsCommandsAndSails()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        Console.SetIn(new StringReader("fly\nplay\njoin\n1 Fly\n"));
        Reset();
        try
        {
            // Console output is restored in the finally block even if Main throws.
            Program.Main(new[] { "1" });
        }
        finally
        {
            Console.SetOut(console);
        }
        string[] lines = output.ToString().Split('\n');
        Assert.StartsWith("menu:", lines[0]);
        Assert.Equal("cannot read: fly", lines[1]);
        Assert.StartsWith("the sea:", lines[2]);
        // Index 3 holds whatever join prints and is not checked.
        Assert.Equal("cannot read: 1 Fly", lines[4]);
        var boat = Players()[0].transform;
        Vector3 start = boat.position;
        Run("1 Forward 1", "wait 5");
        Assert.InRange(boat.position.y, -2.5f, 2.5f);
        Vector3 moved = boat.position - start;
        // The projection on the bow must exceed 95% of the distance moved, so the path stays
        // within about 18 degrees of straight ahead, and it must cover more than 20 units in 5
        // seconds.
        Assert.True(Dot(moved, Bow(boat)) > 0.95f * moved.magnitude && moved.magnitude > 20);
    }

    [Fact]
    public void MenuStoresBotSettingsRestoresThemAndPlays()
    {
        Begin(2);
        Assert.False(All<MenuButtons>()[0].toggle.isOn);
        Run("slider 25");
        Assert.Equal(25, PlayerPrefs.GetFloat("avrgTime"));
        Run("bots off");
        // Turning bots off stores -1, and turning them back on restores the earlier 25, so the
        // slider value survives the toggle.
        Assert.Equal(-1, PlayerPrefs.GetFloat("avrgTime"));
        Run("bots on");
        Assert.Equal(25, PlayerPrefs.GetFloat("avrgTime"));
        // Reloading the menu scene shows that the toggle and slider are rebuilt from the stored
        // preference.
        SceneManager.LoadScene(0);
        Engine.Run(0);
        var menu = All<MenuButtons>()[0];
        Assert.True(menu.toggle.isOn);
        Assert.Equal(25, menu.slider.value);
        Run("bots off");
        SceneManager.LoadScene(0);
        Engine.Run(0);
        Assert.False(All<MenuButtons>()[0].toggle.isOn);
        Run("play");
        Assert.Equal(1, Scene());
    }

    [Fact]
    public void SeaHasRandomWeatherAndMovingWavesThatTheWaterFollows()
    {
        Begin(3, "play");
        var weather = All<EnviromentRandomizer>()[0];
        // These are the only three allowed pairs of sun intensity and atmosphere thickness; any
        // other combination fails.
        var presets = new[] { (2f, 0.5f), (1.75f, 1f), (0.5f, 0.25f) };
        Assert.Contains((weather.sun.intensity, weather.skybox.GetFloat("_AtmosphereThickness")), presets);
        var waves = WaveManager.instance;
        Assert.InRange(waves.amp, 0.01f, 1);
        Assert.InRange(waves.length, 3, 14);
        Assert.InRange(waves.speed, 0.5f, 1);
        float offset = waves.offset;
        Run("wait 1");
        // After one second the offset has grown by exactly speed, so speed is offset per second.
        Assert.Equal(offset + waves.speed, waves.offset, 3);
        // Vertex x and z are multiplied by 10 to reach world coordinates, and each height must
        // match the wave function to 4 decimals.
        foreach (var v in waves.gameObject.GetComponent<MeshFilter>().mesh.vertices)
            Assert.Equal(waves.GetWaveHeight(v.x * 10, v.z * 10), v.y, 4);
        var second = waves.gameObject.AddComponent<WaveManager>();
        Run("wait 0.02");
        // Unity's overloaded == reports a destroyed component as null, which Assert.Null would not
        // see.
        Assert.True(second == null);
        Assert.Same(waves, WaveManager.instance);
    }

    [Fact]
    public void BoatSettlesRidesTheWavesSlowsInWaterAndSinksWithoutDisplacement()
    {
        Begin(4, "play", "join", "wait 6");
        var boat = Players()[0];
        // Every floater is given the same depth before sampling so the float height is comparable
        // across runs.
        foreach (var f in boat.GetComponentsInChildren<floater>()) f.depthBeforeSubmerged = 2;
        var heights = new float[10];
        for (int i = 0; i < heights.Length; i++)
        {
            Run("wait 0.5");
            heights[i] = boat.transform.position.y;
            Assert.InRange(heights[i] - Surface(boat.transform), -1, 0.5f);
        }
        // Over five seconds the boat must stay between 1 below and 0.5 above the surface yet bob
        // by more than 0.3.
        Assert.True(heights.Max() - heights.Min() > 0.3f);
        var body = boat.GetComponent<Rigidbody>();
        Run("1 Forward 1", "wait 3", "1 Forward 0");
        float speed = body.velocity.magnitude;
        Run("wait 1");
        // Once thrust stops, speed must halve within one second.
        Assert.True(body.velocity.magnitude < speed / 2);
        foreach (var f in boat.GetComponentsInChildren<floater>()) f.displacement = 0;
        Run("wait 3");
        // With zero displacement on every floater, the boat must fall below -3 within 3 seconds.
        Assert.True(boat.transform.position.y < -3);
    }

    [Fact]
    public void JoinedPlayersGetColoursAndRandomSpotsTurnAndBoostOnceCharged()
    {
        Begin(5, "play", "join", "join");
        var (one, two) = (Players()[0], Players()[1]);
        Assert.Equal("player1", one.GetComponent<PlayerDie>().renderer.material.name);
        Assert.Equal("player2", two.GetComponent<PlayerDie>().renderer.material.name);
        // Spawn box: x in [-30, 60) and z in [-90, 45).
        Assert.All(Players(), p => Assert.True(p.transform.position.x is >= -30 and < 60 && p.transform.position.z is >= -90 and < 45));
        Assert.NotEqual(one.transform.rotation, two.transform.rotation);
        var (body, control) = (one.GetComponent<Rigidbody>(), one.GetComponent<PlayerControler>());
        var velocity = body.velocity;
        Run("1 Boost");
        // A boost right after joining changes nothing; it works only after the 3.1 second wait.
        Assert.Equal(velocity, body.velocity);
        Run("wait 3.1");
        velocity = body.velocity;
        Run("1 Boost");
        // Expected gain along the bow is BoostSpeed·dt²; for example BoostSpeed 1000 and dt 0.02
        // give 0.4, checked to 3 decimals.
        Assert.Equal(control.BoostSpeed * Time.deltaTime * Time.deltaTime, Dot(body.velocity - velocity, Bow(one.transform)), 3);

        // For example turnSpeed 50 with dt 0.02 gives about 57.3 degrees expected over the
        // one-second wait.
        float rate = control.turnSpeed * Time.deltaTime * Mathf.Rad2Deg;
        foreach (var (action, sign) in new[] { ("1 TurnRight", 1), ("1 TurnLeft", -1), ("1 Move 0", 0) })
        {
            Vector3 bow = Bow(one.transform);
            Run(action, "wait 1");
            // The signed yaw comes from atan2 of the cross product's y and the dot product, so
            // right turns are positive; "Move 0" must keep the heading within 2 degrees.
            float turned = MathF.Atan2(Vector3.Cross(bow, Bow(one.transform)).y, Dot(bow, Bow(one.transform))) * Mathf.Rad2Deg;
            Assert.InRange(turned, sign * rate - 2, sign * rate + 2);
        }
    }

    [Fact]
    public void ShotChargesThenFiresHarderTheLongerItChargedAndNotWhenDead()
    {
        Begin(6, "play", "join", "wait 2");
        var boat = Players()[0];
        var (shoot, control) = (boat.GetComponent<Shoot>(), boat.GetComponent<PlayerControler>());
        float turn = control.turnSpeed;
        Run("1 Shoot");
        // While the shot charges, turning runs at half speed.
        Assert.Equal(turn / 2, control.turnSpeed);
        Run("wait 0.5");
        // After half a second of charging, the charge strip's material value must read 0.25.
        Assert.Equal(5f / 20, shoot.chargeStrip.material.GetFloat("Vector1_D973603E"));
        Run("1 Shoot");
        Assert.Equal(turn, control.turnSpeed);
        var ball = All<CannonBall>().Single();
        Assert.False(ball.longBall);
        Assert.Equal(0, Vector3.Distance(shoot.firepoint.position, ball.transform.position), 3);
        // The expected launch velocity is the bow force plus the upward force, times 5·dt².
        var push = (Bow(boat.transform) * shoot.force + boat.transform.up * shoot.upforce) * 5 * Time.deltaTime * Time.deltaTime;
        Assert.Equal(0, Vector3.Distance(push, ball.gameObject.GetComponent<Rigidbody>().velocity), 3);
        Run("1 Shoot", "wait 1.2", "1 Shoot");
        // Charging for 1.2 seconds makes the next ball a long ball.
        Assert.True(All<CannonBall>().Last().longBall);

        // On the kill zone the boat dies; after that a full shoot cycle neither slows turning nor
        // spawns a ball.
        boat.transform.position = All<killZone>()[0].transform.position;
        Run("wait 3", "1 Shoot", "wait 0.5", "1 Shoot");
        Assert.True(shoot.dead);
        Assert.Equal(turn, control.turnSpeed);
        Assert.Empty(All<CannonBall>());
    }

    [Fact]
    public void BallsHitBoatsLongBallsExplodeAndADirectHitSinksABarrel()
    {
        Begin(7, "play", "join", "join", "wait 3");
        var (one, two) = (Players()[0], Players()[1]);
        var ahead = one.transform.position + Bow(one.transform) * 12;
        var barrel = Object.Instantiate(Program.barrel, ahead, Quaternion.identity);
        Run("1 Shoot", "wait 0.5", "1 Shoot", "wait 1");
        // A barrel 12 units ahead loses all displacement to a direct hit.
        Assert.Equal(0, barrel.GetComponent<floater>().displacement);
        float[] full = Floaters(one);

        Run("wait 3");
        // The second boat is turned to face the first, at the spot where the barrel was.
        Place(two, ahead, one.transform.rotation * Quaternion.Euler(0, 180, 0));
        Run("wait 1", "1 Shoot", "wait 0.5", "1 Shoot", "wait 1");
        // A short ball removes 0.5 from each of the second boat's floaters; the first boat's
        // values serve as full because both boats share a prefab.
        Assert.Equal(full.Select(d => d - 0.5f), Floaters(two));
        Assert.Single(All<CannonBall>());

        Run("wait 2", "2 Shoot", "wait 1.2", "2 Shoot");
        // Steps 0.02 s at a time, for at most 1 second, until the long ball reduces the first
        // boat's floaters.
        for (int i = 0; i < 50 && Floaters(one).Sum() == full.Sum(); i++) Engine.Run(0.02f);
        // The explosion removes 3 from the floater total, leaves a "Boom" object and pushes the
        // first boat along the shooter's bow.
        Assert.Equal(full.Sum() - 3, Floaters(one).Sum(), 3);
        Assert.Empty(All<CannonBall>());
        Assert.Contains(All<Transform>(), t => t.gameObject.name == "Boom");
        Assert.True(Dot(one.GetComponent<Rigidbody>().velocity, Bow(two.transform)) > 1);
    }

    [Fact]
    public void RamLowersTheRammedFloatersAndABarrelUnderFiveSinks()
    {
        Begin(8, "play", "join", "join", "wait 3");
        var (one, two) = (Players()[0], Players()[1]);
        float[] full = Floaters(two);
        Place(two, one.transform.position + Bow(one.transform) * 4.7f, one.transform.rotation);
        Run("wait 0.02");
        // A ram from 4.7 units behind leaves the first two floaters untouched and lowers each of
        // the others by 1.
        Assert.Equal(full.Select((d, i) => i < 2 ? d : d - 1), Floaters(two));

        // The second boat is moved far away so the barrel test involves only the first boat.
        Place(two, new Vector3(500, 0, 500), Quaternion.identity);
        var barrel = Object.Instantiate(Program.barrel, one.transform.position + Bow(one.transform) * 4.5f, Quaternion.identity);
        Run("wait 2");
        Assert.Equal(0, barrel.GetComponent<floater>().displacement);
        // A barrel 4.5 units ahead is rammed to zero displacement and sinks below -2.
        Assert.True(barrel.transform.position.y < -2);
    }

    [Fact]
    public void BotsSpawnOnlyWhenOnFirstAfterTenSecondsThenEveryIntervalAtRandomSpots()
    {
        // Bots are off by default: none appear in 30 seconds.
        Begin(9, "play", "wait 30");
        Assert.Empty(All<BotControler>());
        Begin(9, "slider 20", "bots on", "play", "wait 9.9");
        Assert.Empty(All<BotControler>());
        // The first bot appears between 9.9 and 10.1 seconds.
        Run("wait 0.2");
        var bot = All<BotControler>().Single().transform.position;
        Assert.True(bot.x is > -31 and < 60 && bot.z is > -91 and < 45);
        Run("wait 14.8");
        Assert.Single(All<BotControler>());
        Run("wait 10.4");
        // There is still one bot at about 24.9 seconds and two by about 35.3 seconds.
        Assert.Equal(2, All<BotControler>().Length);
    }

    [Fact]
    public void BotWandersBoostsTurnsTowardPlayersFiresAheadAndStopsWhenTargetIsGone()
    {
        Begin(10, "slider 60", "bots on", "play", "join", "wait 10.1");
        var bot = All<BotControler>().Single();
        var player = Players()[0].transform;
        var away = new Vector3(1000, 0, 1000);
        player.position = away;
        var turns = new System.Collections.Generic.HashSet<float>();
        int boosts = 0;
        // 2000 steps of 0.02 s cover 40 seconds; a step counts as a boost when velocity along the
        // bow jumps by more than 3.
        for (int i = 0; i < 2000; i++)
        {
            var velocity = bot.rb.velocity;
            Engine.Run(0.02f);
            turns.Add(bot.dirrection);
            if (Dot(bot.rb.velocity - velocity, Bow(bot)) > 3) boosts++;
        }
        // While wandering, the bot's direction takes exactly the values -1, 0 and 1.
        Assert.Equal(new float[] { -1, 0, 1 }, turns.OrderBy(t => t));
        Assert.InRange(boosts, 3, 9);

        // Local +Z is perpendicular to the bow, so a player 15 units that way should turn the bot
        // positive and the opposite side negative.
        Vector3 side = bot.transform.rotation * new Vector3(0, 0, 1);
        player.position = bot.transform.position + side * 15;
        Run("wait 0.1");
        Assert.True(bot.dirrection > 0);
        player.position = bot.transform.position - side * 15;
        Run("wait 0.1");
        Assert.True(bot.dirrection < 0);
        player.position = bot.transform.position + Bow(bot) * 20;
        Run("wait 1");
        Assert.NotEmpty(All<CannonBall>());
        // Once the target leaves, every cannon ball is gone within 4 seconds.
        player.position = away;
        Run("wait 4");
        Assert.Empty(All<CannonBall>());
    }

    [Fact]
    public void DeadPlayerIsFrozenHiddenAndDropsLootAndTheRoundEndsWithNoneLeft()
    {
        Begin(11, "slider 60", "bots on", "play", "join", "join", "wait 10.1");
        // With the bot at y = -4 and the first player on the kill zone, the bot must be gone
        // within 0.1 seconds.
        All<BotControler>().Single().transform.position = new Vector3(0, -4, 0);
        var (one, two) = (Players()[0], Players()[1]);
        one.transform.position = All<killZone>()[0].transform.position;
        Run("wait 0.1");
        Assert.Empty(All<BotControler>());
        Assert.True(one.GetComponent<Rigidbody>().isKinematic);
        Assert.False(one.GetComponent<PlayerControler>().enabled);
        Assert.True(one.GetComponent<Shoot>().dead);
        Assert.All(one.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
        Assert.True(one.GetComponent<PlayerDie>().canvas.activeSelf);
        Assert.Single(All<LootBox>());
        Run("wait 1.5");
        // With one player still alive after 1.5 seconds, the round stays in scene 1.
        Assert.Equal(1, Scene());

        two.transform.position = new Vector3(0, -4, 0);
        Run("wait 0.02");
        Assert.True(two.GetComponent<Shoot>().dead);
        Run("wait 0.9");
        Assert.Equal(1, Scene());
        Run("wait 0.2");
        // After the second death the menu scene returns between 0.92 and 1.12 seconds later.
        Assert.Equal(0, Scene());
        Run("play", "join");
        // After the round restarts, the first joiner again gets the player1 material.
        Assert.Equal("player1", Players()[0].GetComponent<PlayerDie>().renderer.material.name);
    }

    [Fact]
    public void CrateFallsIntoAFloatingBarrelThatRaisesThePlayersFloaters()
    {
        Begin(12, "play", "join", "join");
        var (one, two) = (Players()[0], Players()[1]);
        one.transform.position = All<killZone>()[0].transform.position;
        Run("wait 0.1");
        var crate = All<LootBox>().Single().transform;
        float y = crate.position.y;
        Run("wait 0.5");
        Assert.True(crate.position.y < y);
        Run("wait 8");
        Assert.Empty(All<LootBox>());
        var barrel = All<PowerUp>().Single();
        // Within 8.5 seconds the falling crate is replaced by a PowerUp floating near the surface.
        Assert.InRange(barrel.transform.position.y - Surface(barrel), -1, 0.5f);
        float[] full = Floaters(two);
        two.transform.position = barrel.transform.position + Bow(two.transform) * 3;
        Run("wait 0.1");
        // Touching the barrel from 3 units away adds 3 to each of the second boat's floaters and
        // uses up the barrel.
        Assert.Equal(full.Select(d => d + 3), Floaters(two));
        Assert.Empty(All<PowerUp>());
    }
}
