// The host's part: builds in code the scene that a Unity scene file would hold, from src/'s own scripts (art and
// sound are blank, named objects), runs the stand-in's frames and turns typed commands into a player's touches and taps.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Length of one frame, 1/30 s. Frames turns seconds into Math.Round(seconds / Step) frames, so
    /// "wait 0.5" runs 15 frames and "wait 0.2" runs 6.
    /// </summary>
    public const float Step = 1f / 30;
    /// <summary>
    /// World z of the four lanes. The index is the lane number that Lane returns and Screen prints,
    /// and Build makes one lane object per entry, shared by the player and the spawner.
    /// </summary>
    static readonly float[] laneZ = { 3, 6, 9, 12 };
    /// <summary>
    /// These three are set by Build and replaced on every Engine.Load, so after a restart they
    /// point at the new scene's objects.
    /// </summary>
    public static UIController2 ui;
    public static PlayerController player;
    public static GameData data;
    /// <summary>
    /// Editor-mode direction from the last left, right or up command (-1, 1 or 0). It reaches Input
    /// only during the next wait, which then puts it back to 0.
    /// </summary>
    static float axis;

    /// <summary>
    /// Build is hooked in before Load so that Application.LoadLevel rebuilds the same scene. The
    /// one frame after it gives each behaviour its Start before the first screen line is read.
    /// </summary>
    public static void Start()
    {
        Engine.buildScene = Build;
        Engine.Load();
        Engine.Frame(Step);
    }

    /// <summary>
    /// The parent is set before the position, so x and z are world coordinates even for children. y
    /// is 0 for every object built here.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float z = 0, bool active = true)
    {
        var o = new GameObject(name);
        o.transform.parent = parent?.transform;
        o.transform.position = new Vector3(x, 0, z);
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// Puts the component on a new child object of that name, not on the parent itself.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new() => Obj(name, parent, active: active).AddComponent<T>();
    static AudioClip Clip(string name) => new AudioClip { name = name };
    static GameObject[] Wheels(GameObject car) => Enumerable.Range(0, 4).Select(i => Obj("wheel", car)).ToArray();

    /// <summary>What scrolls toward the player and does something on contact: an obstacle or a pickup.</summary>
    static GameObject Thing<T>(string name, float length) where T : MonoBehaviour, new()
    {
        var o = Obj(name);
        o.AddComponent<T>();
        o.AddComponent<obstacleMovement>();
        // The box is length long along x, the axis the objects travel on, and 2 deep in z. With
        // the player's 4 by 2 box, a truck (8) touches it when the centres are under 6 apart in x
        // and under 2 apart in z, so things in lanes 3 apart never touch.
        o.AddComponent<Collider>().size = new Vector3(length, 2, 2);
        return o;
    }

    /// <summary>
    /// Props get no Collider, so they never trigger contacts, and Screen's list of what is ahead
    /// skips them.
    /// </summary>
    static GameObject Prop(string name)
    {
        var o = Obj(name);
        o.AddComponent<obstacleMovement>();
        // Returned as a prefab: it leaves Engine.objects and serves only as the spawner's
        // template.
        return Engine.Prefab(o);
    }

    /// <summary>
    /// Runs on each Engine.Load. Everything made here stays in the scene unless it is passed
    /// through Engine.Prefab, which is how the coin, truck, barrier, fuel can, props and score
    /// effect become templates.
    /// </summary>
    static void Build()
    {
        var lanes = laneZ.Select(z => Obj("lane", z: z).transform).ToArray();

        var controller = Obj("GameController");
        controller.tag = "GameController";
        data = controller.AddComponent<GameData>();
        var road = controller.AddComponent<roadMovementControl>();
        controller.AddComponent<AudioSource>();
        // Road, path, ground and obstacle speeds are all 40 units a second, so road and obstacles
        // move together. Spawn at x -200 and despawn at x 20 bracket the player at x 0.
        var spawner = Obj("Spawner");
        (data.roadSpeed, data.pathSpeed, data.groundSpeed, data.obstacleSpeed) = (40, 40, 40, 40);
        (data.playerSpeed, data.wheelSpeed) = (10, 360);
        (data.spawn, data.despawn, data.spawner) = (Obj("spawn", x: -200).transform, Obj("despawn", x: 20).transform, spawner);
        data.music = new[] { Clip("music 1"), Clip("music 2"), Clip("music 3") };
        // Six road sections 50 apart, at x 0, -50, … -250, between road start at -250 and road end
        // at 50. All sit at z 7.5, the middle of the lanes.
        road.roadsections = Enumerable.Range(0, 6).Select(i => Obj("road", x: -50 * i, z: 7.5f)).ToArray();
        (road.startPos, road.endPos, road.speed) = (Obj("road start", x: -250).transform, Obj("road end", x: 50).transform, 40);

        // Built inactive and made a prefab, so the scene holds no live score effect until one is
        // instantiated.
        var effect = Obj("score effect", active: false);
        effect.AddComponent<DestroyEffect>();
        var coin = Thing<SmallObjBehaviour>("coin", 1);
        coin.GetComponent<SmallObjBehaviour>().scoreEffect = Engine.Prefab(effect);
        coin.AddComponent<rotatey>();
        var truck = Thing<LargeObjBehaviour>("truck", 8);
        truck.AddComponent<animateWheels>().wheels = Wheels(truck);
        // Weights 1, 3 and 6 for the large, medium and small groups, out of 10.
        var spawns = spawner.AddComponent<SpawnObjects>();
        (spawns.largeObstacles, spawns.spawnWeightLarge) = (new[] { Engine.Prefab(truck) }, 1);
        (spawns.mediumObstacles, spawns.spawnWeightMedium) = (new[] { Engine.Prefab(Thing<MeduimObjBehaviour>("barrier", 2)) }, 3);
        (spawns.smallObstacles, spawns.spawnWeightSmall) = (new[] { Engine.Prefab(coin), Engine.Prefab(Thing<fuelPickupBehaviour>("fuel", 1)) }, 6);
        (spawns.largeProps, spawns.smallProps) = (new[] { Prop("building") }, new[] { Prop("tree") });
        (spawns.spawnFrequency, spawns.propSpawnFrequency) = (1.5f, 2);
        // Buildings spawn at z -5 and 20 and trees at 0 and 15, all outside the lanes' z range of
        // 3 to 12.
        spawns.spawnPositionsLarge = new[] { Obj("left building", x: -200, z: -5).transform, Obj("right building", x: -200, z: 20).transform };
        spawns.spawnPositionsSmall = new[] { Obj("left tree", x: -200, z: 0).transform, Obj("right tree", x: -200, z: 15).transform };
        spawns.lanePositions = lanes;

        var car = Obj("Player");
        car.tag = "Player";
        player = car.AddComponent<PlayerController>();
        car.AddComponent<Collider>().size = new Vector3(4, 2, 2);
        // Engine.Triggers skips any pair in which neither side has a Rigidbody. Obstacles have
        // none, so the player's Rigidbody is what lets them meet it.
        car.AddComponent<Rigidbody>();
        // One inactive body per car enum name, in the order of the enum's values, each with its
        // own four wheels.
        player.playableCars = Enum.GetNames(typeof(PlayerController.playerCar)).Select(name =>
        {
            var body = Obj(name, car, active: false);
            body.AddComponent<animateWheels2>().wheels = Wheels(body);
            return body;
        }).ToArray();
        player.lanePositions = lanes;
        player.smokeEffect = Add<ParticleSystem>("smoke", car, false).gameObject;
        (player.smallCrash, player.bigCrash, player.pickUp, player.carHorn) = (Clip("small crash"), Clip("big crash"), Clip("pick up"), Clip("horn"));
        // Two AudioSources sit on the car. GetComponent<AudioSource>() on it would return
        // effectSourse, the first one added.
        player.effectSourse = car.AddComponent<AudioSource>();
        player.motorSource = car.AddComponent<AudioSource>();
        player.motorSource.clip = Clip("motor");

        var canvas = Obj("UI");
        player.uiTotal = canvas;
        ui = canvas.AddComponent<UIController2>();
        // Screen indexes are fixed by this order (0 play, 1 menu, 2 end, 3 garage, 4 ad), and
        // Command and Screen address screens by these numbers.
        ui.screens = new[] { "play", "menu", "end", "garage", "ad" }.Select(name => Obj(name, canvas)).ToArray();
        var (play, end, garage, ad) = (ui.screens[0], ui.screens[2], ui.screens[3], ui.screens[4]);
        ui.distanceText = Add<Text>("distance", play);
        ui.fuelBar = Add<Image>("fuel bar", play);
        ui.hearts = Enumerable.Range(0, 3).Select(i => Add<Image>("heart", play)).ToArray();
        ui.stars = Enumerable.Range(0, 5).Select(i => Add<Image>("star", play, false)).ToArray();
        (ui.EndCoins, ui.EndDistance, ui.highsocre) = (Add<Text>("coins", end), Add<Text>("distance", end), Add<Text>("best", end));
        (ui.endScreenTotalCoins, ui.feedbackReport) = (Add<Text>("total", end), Add<Text>("feedback", end));
        (ui.highscoreBanner, ui.bonusCoinPanel) = (Add<Image>("new best", end, false), Obj("bonus coins", end, active: false));
        ui.opScreenTotalCoins = Add<Text>("coins", canvas);
        // Ad group order is 0 resume, 1 offer, 2 watch, 3 failed. Screen reads 0 and 3, and
        // Command checks 0 and 1.
        ui.adGroup = new[] { Obj("resume", ad, active: false), Obj("offer", ad), Obj("watch", ad), Obj("failed", ad, active: false) };
        // Ten car buttons, each priced at 100 times its index: car 0 costs 0, car 3 costs 300.
        ui.carSelectButtons = Enumerable.Range(0, 10).Select(i =>
        {
            var button = Add<Button>("car " + i, garage);
            var unlock = button.gameObject.AddComponent<unlockButton>();
            (unlock.lockedImage, unlock.price) = (Obj("locked", button.gameObject), 100 * i);
            return button;
        }).ToArray();
    }

    /// <summary>
    /// Picks the lane whose z is nearest, and OrderBy is stable, so a tie goes to the lower lane.
    /// Example: z 4 is 1, 2, 5 and 8 from the lanes, giving lane 0; z 4.5 ties lanes 0 and 1 and
    /// gives 0.
    /// </summary>
    public static int Lane(Vector3 position) => Array.IndexOf(laneZ, laneZ.OrderBy(z => Math.Abs(z - position.z)).First());

    /// <summary>One line of what the screen shows.</summary>
    public static string Screen()
    {
        // The first active screen chooses the line, using the screen indexes set in Build.
        var screen = Array.FindIndex(ui.screens, s => s.activeSelf);
        var line = screen switch
        {
            0 => $"play: distance {ui.distanceText.text}, fuel {ui.fuelBar.fillAmount:0.00}, hearts {ui.hearts.Count(h => h.enabled)}, stars {ui.stars.Count(s => s.gameObject.activeSelf)}",
            1 => $"menu: coins {ui.opScreenTotalCoins.text}",
            2 => $"end: distance {ui.EndDistance.text}, coins {ui.EndCoins.text}, best {ui.highsocre.text}, total {ui.endScreenTotalCoins.text}"
                + (ui.highscoreBanner.gameObject.activeSelf ? ", new best!" : "") + (ui.bonusCoinPanel.activeSelf ? ", watch an ad for 100 coins" : "")
                + (ui.feedbackReport.text == "" ? "" : ", " + ui.feedbackReport.text),
            3 => $"garage: coins {ui.opScreenTotalCoins.text}, car {data.getSelectedCar()}, locked: "
                + string.Join(" ", Enumerable.Range(0, 10).Where(i => ui.carSelectButtons[i].GetComponent<unlockButton>().isLocked())),
            _ => "ad: " + (ui.adGroup[0].activeSelf ? "resume" : ui.adGroup[3].activeSelf ? "the ad could not be shown" : "watch an ad to drive on"),
        };
        if (screen != 0) return line;
        // Lists objects that have both a Collider and obstacleMovement, with x in (-60, 0],
        // nearest first. Props and prefabs are left out. The metres shown are -x, so a truck at x
        // -12.4 prints as 12m.
        var ahead = Engine.objects.Where(o => o.GetComponent<Collider>() != null && o.GetComponent<obstacleMovement>() != null
                && o.transform.position.x <= 0 && o.transform.position.x > -60)
            .OrderByDescending(o => o.transform.position.x)
            .Select(o => $" {o.name} (lane {Lane(o.transform.position)}, {-o.transform.position.x:0}m)");
        return $"{line} | lane {Lane(player.transform.position)} | ahead:" + string.Concat(ahead);
    }

    /// <summary>Plays one typed command; false when it is no command or nothing on the screen takes it.</summary>
    public static bool Command(string line)
    {
        // Empty entries are dropped, so "wait  0.5" and " play" still match.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int n = 0;
        // True only for exactly two words whose second is a whole number of 0 or more, as in
        // "screen 3" or "car 2". n then holds that number.
        bool numbered = words.Length == 2 && int.TryParse(words[1], out n) && n >= 0;
        // An empty line maps to "" and falls through to default, giving false.
        switch (words.Length == 0 ? "" : words[0])
        {
            // The when clauses make a command count only where its screen is showing. Otherwise it
            // reaches default, and Command returns false without running a frame.
            case "play" when words.Length == 1 && ui.screens[1].activeInHierarchy:
                ui.playGame();
                break;
            // In the editor a direction only sets axis for the next wait, so the frame run after
            // it does not move the car. Elsewhere it is a 100-pixel swipe, with up as a straight
            // vertical one.
            case "left" or "right" or "up" when words.Length == 1:
                if (Application.isEditor) axis = words[0] == "left" ? -1 : words[0] == "right" ? 1 : 0;
                else Swipe(words[0] == "left" ? -100 : words[0] == "right" ? 100 : 0, words[0] == "up" ? 100 : 0);
                break;
            // Parsed with the invariant culture, so "0.5" reads the same in every locale. The held
            // axis applies only for this wait, and the return skips the extra frame below.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                Input.axes["Horizontal"] = axis;
                Frames(seconds);
                Input.axes["Horizontal"] = axis = 0;
                return true;
            // Allowed while the revive offer or the bonus-coin panel shows. The result is stored
            // first because the stub's Advertisement.Show hands it straight to its callback.
            case "ad" when (words.Length == 1 || words[1] is "skip" or "fail") && (ui.adGroup[1].activeInHierarchy || ui.bonusCoinPanel.activeInHierarchy):
                Advertisement.result = words.Length == 1 ? ShowResult.Finished : words[1] == "skip" ? ShowResult.Skipped : ShowResult.Failed;
                ui.playAdvert();
                break;
            case "resume" when words.Length == 1 && ui.adGroup[0].activeInHierarchy:
                ui.resumeGame();
                break;
            case "screen" when numbered && n < ui.screens.Length:
                ui.changeToScreen(n);
                break;
            case "car" when numbered && n < ui.carSelectButtons.Length && ui.screens[3].activeInHierarchy:
                ui.purchaseSelectCar(n);
                break;
            case "restart" when words.Length == 1:
                ui.restartGame();
                break;
            case "quit" when words.Length == 1:
                ui.quitGame();
                // Quit returns at once, with no further frame.
                return true;
            default:
                return false;
        }
        // One frame after each tap or key, so its effect shows in the next Screen line.
        Frames(Step);
        return true;
    }

    static void Frames(float seconds)
    {
        // Rounds to whole frames: 0.1 s is 3 frames and 1.6 s is 48. Anything under half a frame
        // runs none.
        for (int i = 0; i < Math.Round(seconds / Step); i++) Engine.Frame(Step);
    }

    /// <summary>A finger down, then lifted dx, dy further on; the car then has half a second to change lane.</summary>
    static void Swipe(float dx, float dy)
    {
        // The finger goes down at (200, 200) for one frame and lifts one frame later, then 15
        // frames follow. With Command's own frame, a swipe command takes 18 frames.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(200, 200) } };
        Engine.Frame(Step);
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(200 + dx, 200 + dy) } };
        Engine.Frame(Step);
        // Cleared so that the lifted touch is not read again in the frames that follow.
        Input.touches = new Touch[0];
        Frames(0.5f);
    }
}
