// The start: a console program that does Unity's part for the scripts in src/. It builds the menu
// (scene 0) and the sea (scene 1), reads the player's commands, one a line, and runs the frames.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public static class Program
{
    /// <summary>
    /// Filled by Sea each time scene 1 is built and taken out of the scene by Engine.Prefab, so
    /// they are only originals to copy; join copies player.
    /// </summary>
    public static GameObject barrel, crate, boom, shortBall, longBall, smoke, player, bot;

    // An optional argument seeds Random.
    public static void Main(string[] args)
    {
        if (args.Length > 0) Random.InitState(int.Parse(args[0]));
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string answer = Command(line);
            if (answer != "") Console.WriteLine(answer);
        }
    }

    public static void Start()
    {
        // Invariant culture makes float.Parse read "0.5" and the state lines print a dot, whatever
        // the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.scenesInBuild = new Action[] { Menu, Sea };
        SceneManager.sceneLoaded = scene => Console.WriteLine(scene.buildIndex == 0 ? "menu: " + MenuState() : "the sea: " + ZoneState());
        SceneManager.LoadScene(0);
        // LoadScene only records the index; Run(0) applies it at once without stepping a frame, so
        // the menu exists before the first command.
        Engine.Run(0);
    }

    public static string Command(string line)
    {
        // Runs of spaces are dropped, so an empty line gives no words and words[0] throws, which
        // the catch turns into the cannot-read answer.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Non-null only while the menu scene is loaded, which decides whether the menu commands or
        // join apply.
        var menu = Object.FindObjectsOfType<MenuButtons>().FirstOrDefault();
        try
        {
            // As the slider's and the toggle's events and the Play button call MenuButtons.
            if (menu != null && words[0] == "slider")
            {
                // The slider clamps to the 5 to 60 that Menu set, so "slider 100" stores 60 and
                // "slider 2" stores 5.
                menu.slider.value = float.Parse(words[1]);
                menu.SetBots();
                return MenuState();
            }
            // Any other word after bots falls through to the player command below, where
            // int.Parse("bots") fails and the line cannot be read.
            if (menu != null && words[0] == "bots" && (words[1] == "on" || words[1] == "off"))
            {
                menu.toggle.isOn = words[1] == "on";
                menu.BotsOn();
                return MenuState();
            }
            if (menu != null && words[0] == "play")
            {
                menu.Play();
                // Run(0) steps no frame but applies any scene load asked for, so the sceneLoaded
                // printout stands as the answer.
                Engine.Run(0);
                return "";
            }
            if (words[0] == "wait")
            {
                // Seconds become 0.02 s frames by rounding: "wait 1" runs 50, "wait 0.03" runs 2
                // and "wait 0.01" runs none, as 0.5 rounds to even.
                Engine.Run(float.Parse(words[1]));
                return State();
            }
            if (menu == null && words[0] == "join")
            {
                // As Unity's PlayerInputManager joins a player.
                Object.Instantiate(player, Vector3.zero, Quaternion.identity);
                // The count includes the boat just copied, so the first join answers player 1
                // joined.
                return $"player {Object.FindObjectsOfType<PlayerInput>().Length} joined";
            }
            // Players are numbered from 1 in the order their boats were created; "2 Forward 0.5"
            // goes to the second, and a number out of range gives cannot read.
            var input = Object.FindObjectsOfType<PlayerInput>()[int.Parse(words[0]) - 1];
            // Without a value the action gets 1; an action the map lacks makes Trigger return
            // false, which also ends in cannot read.
            if (input.Trigger(words[1], words.Length > 2 ? float.Parse(words[2]) : 1)) return "";
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException) { }
        return "cannot read: " + line;
    }

    static string MenuState()
    {
        var menu = Object.FindObjectsOfType<MenuButtons>()[0];
        return $"slider {menu.slider.value}, bots {(menu.toggle.isOn ? "on" : "off")}, avrgTime {PlayerPrefs.GetFloat("avrgTime", -1)}";
    }

    static string ZoneState()
    {
        var zone = Object.FindObjectsOfType<killZone>()[0].gameObject;
        return $"kill zone at {zone.transform.position}, radius {zone.GetComponent<SphereCollider>().radius}";
    }

    static string State()
    {
        var state = new StringBuilder($"scene {SceneManager.GetActiveScene().buildIndex}, time {Time.time:F2} s");
        if (SceneManager.GetActiveScene().buildIndex == 0) return state.Append(": " + MenuState()).ToString();
        var weather = Object.FindObjectsOfType<EnviromentRandomizer>()[0];
        var waves = weather.waves;
        state.Append($"\nweather: sun {weather.sun.intensity}, atmosphere {weather.skybox.GetFloat("_AtmosphereThickness")}, waves amplitude {waves.amp:F2}, length {waves.length}, speed {waves.speed:F2}");
        int number = 0;
        // Bots also carry PlayerDie but are left out here and listed by their BotControler below,
        // so player numbers match the command numbers.
        foreach (var boat in Object.FindObjectsOfType<PlayerDie>().Where(d => !d.bot))
        {
            Vector3 bow = -boat.transform.right;
            // The bow points along -x, where ram and firepoint sit; Atan2(x, z) measures from +z
            // toward +x, and adding 360 maps negatives: an unturned boat's bow (-1, 0, 0) gives
            // -90, shown as 270.
            float heading = (MathF.Round(MathF.Atan2(bow.x, bow.z) * Mathf.Rad2Deg) + 360) % 360;
            var floaters = boat.GetComponentsInChildren<floater>().Select(f => f.displacement.ToString("F2"));
            state.Append($"\nplayer {++number} ({boat.renderer.material?.name}) at {boat.transform.position}, heading {heading}, floaters {string.Join(" ", floaters)}, {(boat.gameObject.GetComponent<Shoot>().dead ? "dead" : "sailing")}");
        }
        foreach (var bot in Object.FindObjectsOfType<BotControler>()) state.Append($"\nbot at {bot.transform.position}");
        // Each power-up position brings its own leading space, so with none the text ends at
        // "power-ups at".
        return state.Append($"\ncannonballs {Object.FindObjectsOfType<CannonBall>().Length}, crates {Object.FindObjectsOfType<LootBox>().Length}, power-ups at{string.Concat(Object.FindObjectsOfType<PowerUp>().Select(p => $" {p.transform.position}"))}").ToString();
    }

    static void Menu()
    {
        var menu = new GameObject("Menu").AddComponent<MenuButtons>();
        menu.slider = menu.gameObject.AddComponent<Slider>();
        menu.slider.minValue = 5;
        menu.slider.maxValue = 60;
        // Set after the bounds because the setter clamps to the current range; set first, against
        // the defaults 0 and 1, 10 would become 1.
        menu.slider.value = 10;
        menu.toggle = menu.gameObject.AddComponent<Toggle>();
    }

    static void Sea()
    {
        var water = new GameObject("Water");
        water.transform.localScale = new Vector3(10, 1, 10);
        var mesh = water.AddComponent<MeshFilter>();
        // An 11 by 11 grid of local vertices spaced 2 apart from -10 to 10; vertex 12 is (-8, 0,
        // -8).
        mesh.mesh = new Mesh { vertices = Enumerable.Range(0, 121).Select(i => new Vector3(i % 11 - 5, 0, i / 11 - 5) * 2).ToArray() };
        var weather = new GameObject("Environment").AddComponent<EnviromentRandomizer>();
        weather.sun = new GameObject("Sun").AddComponent<Light>();
        weather.skybox = new Material { name = "Skybox" };
        weather.waves = water.AddComponent<WaveManager>();
        water.AddComponent<WaterManager>().meshFilter = mesh;

        barrel = new GameObject("PowerUp");
        // The barrel floats on its own gravity-free body with one floater of displacement 5, and
        // sets that floater's barrel flag.
        Float(barrel, Body(barrel, false), 5, 1).barrel = true;
        barrel.AddComponent<PowerUp>();
        // A trigger sphere of 1.5 on the root and a solid one of 1 on the child Hull; sharing a
        // root, Engine never lets them touch each other.
        Sphere(barrel, 1.5f, true);
        Sphere(Part("Hull", barrel, 0, 0, 0), 1, false);
        crate = new GameObject("LootCrate");
        Body(crate, true);
        crate.AddComponent<LootBox>().loot = barrel;
        boom = new GameObject("Boom");
        smoke = new GameObject("Smoke");
        // Sea runs while Engine's loading flag holds back Awake; taking these out of the scene
        // first keeps the wake after the load, and every frame, from running their scripts.
        foreach (var prefab in new[] { barrel, crate, boom, smoke }) Engine.Prefab(prefab);
        shortBall = Ball(false);
        longBall = Ball(true);
        player = Boat(false);
        bot = Boat(true);

        var spawner = new GameObject("BotSpawner").AddComponent<BotSpawner>();
        spawner.transform.position = new Vector3(15, 5, -20);
        spawner.bot = bot;
        var zone = new GameObject("KillZone");
        zone.transform.position = new Vector3(15, 0, 80);
        Sphere(zone, 20, true);
        zone.AddComponent<killZone>();
    }

    static GameObject Ball(bool isLong)
    {
        var ball = new GameObject(isLong ? "LongBall" : "CannonBall");
        Body(ball, true);
        Sphere(ball, 0.3f, false);
        var shot = ball.AddComponent<CannonBall>();
        shot.longBall = isLong;
        shot.boom = boom;
        shot.boomForce = 300;
        shot.boomRad = 10;
        shot.upMod = 1;
        return Engine.Prefab(ball);
    }

    // A boat: its body and hull, four floaters, a ram, a charge strip, a sail, a hidden death
    // canvas, a firepoint outside the hull; a bot also has its three vision boxes.
    static GameObject Boat(bool isBot)
    {
        var boat = new GameObject(isBot ? "Bot" : "Player");
        var body = Body(boat, false);
        Sphere(boat, 2.5f, false);
        boat.AddComponent<MeshRenderer>();
        foreach (var (x, z) in new[] { (-2f, -1f), (-2f, 1f), (2f, -1f), (2f, 1f) })
            Sphere(Float(Part("Floater", boat, x, 0, z), body, 2, 4).gameObject, 0.5f, true);
        var ram = Part("Ram", boat, -2.5f, 0, 0);
        ram.tag = "Ram";
        ram.AddComponent<Ram>();
        // The ram's trigger and the solid hull sphere of 2.5 share a root, so Engine never lets
        // them touch each other.
        Sphere(ram, 0.7f, true);
        var strip = Part("ChargeStrip", boat, 0, 1, 0).AddComponent<MeshRenderer>();
        strip.material = new Material { name = "Charge" };
        var sail = Part("Sail", boat, 0, 3, 0);
        sail.AddComponent<Cloth>();
        var die = boat.AddComponent<PlayerDie>();
        die.bot = isBot;
        die.loot = crate;
        die.renderer = sail.AddComponent<SkinnedMeshRenderer>();
        die.canvas = Part("DeathCanvas", boat, 0, 0, 0);
        die.canvas.SetActive(false);

        // dynamic lets one set of assignments reach whichever class was added, by member name at
        // run time; a member that class lacks throws when Sea builds the boat.
        dynamic drive = isBot ? boat.AddComponent<BotControler>() : boat.AddComponent<PlayerControler>();
        drive.rb = body;
        drive.speed = isBot ? 900 : 1500;
        drive.turnSpeed = 40;
        drive.chargeTime = isBot ? 10 : 3;
        drive.BoostSpeed = 12500;
        dynamic gun = isBot ? boat.AddComponent<BotShoot>() : boat.AddComponent<Shoot>();
        // At (-4, 1.5) the firepoint is about 4.27 from the centre, beyond the 2.8 at which a 0.3
        // ball touches the 2.5 hull sphere.
        gun.firepoint = Part("Firepoint", boat, -4, 1.5f, 0).transform;
        gun.force = 8000;
        gun.upforce = 500;
        gun.chargeStrip = strip;
        gun.smoke = smoke;
        gun.shortProjectile = shortBall;
        gun.longProjectile = longBall;
        if (isBot)
        {
            BotControler controler = drive;
            controler.botShoot = gun;
            controler.wanderTmin = 1;
            controler.wanderTmax = 4;
            controler.aimSpeed = 20;
            controler.accuracy = 0.1f;
            controler.disScale = 0.02f;
            controler.timeBetweenshots = 2;
            // Vision 1 lies 20 ahead of the bow, 2 and 3 lie 15 to each side, each a trigger
            // sphere of radius 12.
            foreach (var (id, x, z) in new[] { (1, -20f, 0f), (2, 0f, 15f), (3, 0f, -15f) })
            {
                var vision = Part("Vision", boat, x, 0, z).AddComponent<BotVision>();
                Sphere(vision.gameObject, 12, true);
                vision.controler = controler;
                vision.id = id;
            }
        }
        else
        {
            boat.tag = "Player";
            gun.move = drive;
            boat.AddComponent<PlayerInput>().actions = new NewControls().Main;
            foreach (var colour in new[] { "player1", "player2", "player3", "player4", "winner" })
                typeof(PlayerDie).GetField(colour).SetValue(die, new Material { name = colour });
        }
        return Engine.Prefab(boat);
    }

    static GameObject Part(string name, GameObject parent, float x, float y, float z)
    {
        var part = new GameObject(name);
        part.transform.parent = parent.transform;
        part.transform.localPosition = new Vector3(x, y, z);
        return part;
    }

    static Rigidbody Body(GameObject g, bool gravity)
    {
        var body = g.AddComponent<Rigidbody>();
        body.useGravity = gravity;
        return body;
    }

    static floater Float(GameObject g, Rigidbody body, float displacement, int count)
    {
        var f = g.AddComponent<floater>();
        f.rb = body;
        f.depthBeforeSubmerged = 1;
        f.displacement = displacement;
        f.numberOFloaters = count;
        f.waterDrag = 3;
        f.waterAngleDrag = 0.5f;
        return f;
    }

    static SphereCollider Sphere(GameObject g, float radius, bool trigger)
    {
        var sphere = g.AddComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.isTrigger = trigger;
        return sphere;
    }
}
