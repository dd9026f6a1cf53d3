/*
 * Builds by hand the objects of the Loader and Game scenes and plays the player's touch input.
 * Register gives Host one builder per scene name. Each builder creates objects with Make and Add
 * and fills private fields through Host.Set, which takes name and value pairs and returns the
 * component. Phone sets platform values and the channel that the Android stub answers GetChannel
 * with. Templates sit under an inactive Prefabs object, so they stay out of active hierarchies
 * until copied.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The host's part: the two scenes as the Unity player would read them from their scene files, and the player's hand.
public static class Scenes
{
    /// <summary>
    /// Castle blocks go on this layer, and Shoot's building mask is 1 &lt;&lt; 8, or 256. The
    /// ground stays on layer 0 and is not in the mask.
    /// </summary>
    public const int BuildingLayer = 8;

    public static void Register()
    {
        Host.Scene("Loader", Loader);
        Host.Scene("Game", Game);
    }

    // The phone as the Android player reports it.
    public static void Phone(int channel)
    {
        Application.isMobilePlatform = true;
        Application.platform = RuntimePlatform.Android;
        SystemInfo.operatingSystem = "Android OS 10 / API-29 (QKQ1)";
        AndroidJavaObject.Channel = channel;
    }

    // Arms the shot, presses on the ball, drags to the target on screen and lets go.
    public static void PlayerShot(Vector3 target, System.Action frame)
    {
        var shoot = Object.FindObjectOfType<Shoot>();
        // Presses down on the shoot area to arm the shot before the touch starts on the ball.
        Object.FindObjectOfType<ShooterEnabler>().OnPointerDown(new PointerEventData());
        var from = Camera.main.WorldToScreenPoint(Host.Get<Catapult>(shoot, "playerShooter").ballHolder.position);
        var to = Camera.main.WorldToScreenPoint(target);
        Host.Press(from);
        frame();
        // Makes ten drag steps at i/10 of the way; for example, i = 5 is halfway. With the frames
        // after the press and after the release, a shot spans twelve frames.
        for (var i = 1; i <= 10; i++)
        {
            Host.Drag(Vector3.Lerp(from, to, i / 10f));
            frame();
        }

        Host.Release(to);
        frame();
    }

    private static void Loader()
    {
        System.Console.WriteLine("scene: Loader");
        Add<AndroidInterface>("AndroidInterface");
        var loader = Add<Loader>("Loader");
        loader.playerName = Add<TMP_InputField>("Name", loader.transform);
        loader.error = Add<TextMeshProUGUI>("Error", loader.transform);
        // The error text starts fully transparent; errorColor is the same red at full opacity.
        loader.error.color = new Color(1, 0, 0, 0);
        loader.errorColor = new Color(1, 0, 0);
        loader.slider = Add<Slider>("Progress", loader.transform);
        loader.slider.gameObject.SetActive(false);
        loader.logo = Add<Image>("Logo", loader.transform);
        // Program prints which of these two sprites the logo shows two frames after the load.
        loader.logoImage = new[] { Asset<Sprite>("logo-main"), Asset<Sprite>("logo-partner") };
        Add<Button>("Play", loader.transform).onClick.AddListener(loader.OnButtonPressed);
    }

    private static void Game()
    {
        System.Console.WriteLine("scene: Game");
        var camera = Add<Camera>("Main Camera");
        // Projects the AI aim rectangle below through this camera, so moving the camera moves that
        // rectangle.
        camera.transform.position = new Vector3(0, 3, -30);
        // Makes the ground 60 wide and 1 thick, centred half a unit down, so its top is at y = 0
        // where the blocks stand.
        Box("Ground", null, new Vector3(0, -0.5f, 0)).size = new Vector3(60, 1, 60);
        // Puts the player castle at x = -7 with five blocks growing left, and the AI castle at x =
        // 7 with three blocks growing right.
        var playerCastle = Castle("Player", -7, -1, 5);
        var aiCastle = Castle("AI", 7, 1, 3);
        var player = Catapult("Player catapult", -4);
        var ai = Catapult("AI catapult", 4);

        var prefabs = Make("Prefabs").transform;
        // Templates below stay inactive through this parent. Instantiate copies each child's own
        // active flag, so copies come out active.
        prefabs.gameObject.SetActive(false);
        var ball = Make("Ball", prefabs);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<LineRenderer>();
        // Host.Set returns the BombTrigger; all three bullets share it as their ball template.
        var bomb = Host.Set(ball.AddComponent<BombTrigger>(), "smoke", Effect("Smoke", prefabs), "explosion", Effect("Explosion", prefabs));
        var aim = Make("Aim", prefabs);
        // Drop weights 70, 20 and 10 add to 100, and GameDB.GetBulletForDrop walks them in this
        // order. Stone is unlimited.
        var bullets = new[] { Bullet("Stone", true, 70, bomb, aim), Bullet("Fire", false, 20, bomb, aim), Bullet("Ice", false, 10, bomb, aim) };
        Add<GameDB>("GameDB").bullets = bullets;

        var canvas = Add<Canvas>("Canvas");
        // Passing RectTransform to the constructor makes the transform a RectTransform, so the
        // cast holds.
        var aiAim = (RectTransform)new GameObject("AI aim", typeof(RectTransform)).transform;
        aiAim.SetParent(canvas.transform, false);
        // Covers the player castle: the box from x = -9.5 to -6.5 and y = 0 to 2 spans the
        // one-unit blocks at x -9 to -7, two high. The centre is made relative to the screen
        // centre for the canvas, and the size is the difference of the corners.
        var low = camera.WorldToScreenPoint(new Vector3(-9.5f, 0, -0.5f));
        var high = camera.WorldToScreenPoint(new Vector3(-6.5f, 2, -0.5f));
        aiAim.localPosition = (low + high) / 2 - new Vector3(Screen.width / 2, Screen.height / 2);
        aiAim.sizeDelta = high - low;
        var hint = Add<Text>("Drag hint", canvas.transform);
        hint.gameObject.SetActive(false);
        var audio = canvas.gameObject.AddComponent<AudioSource>();
        var shoot = Add<Shoot>("Shoot");
        Host.Set(shoot,
            "AIAim", aiAim,
            "AIshooter", ai,
            "AIAimSpeed", 2f,
            "canvas", canvas,
            "building", (LayerMask)(1 << BuildingLayer),
            "playerBullet", bullets[0],
            "playerShooter", player,
            "audio", audio,
            "dragToTapText", hint);
        Add<ShooterEnabler>("Shoot area", canvas.transform);
        Add<Guide>("Guide", canvas.transform);

        // Uses one card template for both the bullet bar and the victory screen.
        var card = Card(prefabs);
        Host.Set(Add<BulletSelector>("Bullets", canvas.transform), "cardPrefab", card);
        var settings = Add<Settings>("Settings", canvas.transform);
        Host.Set(settings,
            "soundToggle", Add<Toggle>("Sound", settings.transform),
            "vibroToggle", Add<Toggle>("Vibration", settings.transform),
            "playerScore", Add<PlayerScore>("Score", canvas.transform));

        var victory = VictoryScreen(canvas.transform, prefabs, card, audio);
        var manager = Add<GameManager>("GameManager");
        Host.Set(manager,
            "shooter", shoot,
            "victory", victory,
            "playerCastle", playerCastle,
            "aiCastle", aiCastle,
            "enviroments", new[] { new Enviroment { enviromentColor = new Color(0.4f, 0.7f, 1) }, new Enviroment { enviromentColor = new Color(1, 0.6f, 0.3f) } });
    }

    private static Victory VictoryScreen(Transform canvas, Transform prefabs, BulletCard card, AudioSource audio)
    {
        var victory = Add<Victory>("Victory", canvas);
        var win = Make("Win panel", victory.transform);
        // Starts the win panel hidden; Program reads its active flag to print the end screen.
        win.SetActive(false);
        var row = Make("Won stars", win.transform, new Vector3(0, 5, 0));
        for (var i = 0; i < 3; i++)
        {
            // Places the three stars at x -1, 0 and 1.
            Make("Won star " + i, row.transform, new Vector3(i - 1, 0, 0));
        }

        var cart = Make("Cart", win.transform, new Vector3(0, -5, 0));
        // The order matters: cartStars below takes child 2, Fill.
        foreach (var part in new[] { "Body", "Wheels", "Fill", "Lid" })
        {
            Make(part, cart.transform);
        }

        var lose = Make("Lose panel", victory.transform);
        var death = Make("Death", victory.transform);
        var deathCards = Make("Death cards", victory.transform);
        deathCards.SetActive(false);
        var star = Add<StarFly>("Star", prefabs);
        star.speed = 2;
        // Rises from 0 to 1 at the midpoint and falls back to 0.
        star.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        Host.Set(victory,
            "victoryStars", Add<TextMeshProUGUI>("Count", Make("Count holder", win.transform).transform),
            "victoryStarsParent", row.transform,
            "cart", cart.transform,
            "deathParent", deathCards.transform,
            "winPanel", win,
            "losePanel", lose,
            "losePanelImg", lose.AddComponent<Image>(),
            "death", death,
            "victoryBooster", Make("Booster", win.transform),
            "deathCatapult", Catapult("Dead catapult", 0, death.transform),
            "stars", Stars(Make("Stars", canvas, new Vector3(0, 8, 0)), false, audio),
            "cartStars", Stars(cart.transform.GetChild(2).gameObject, true, audio),
            "starPrefab", star,
            "cardPrefab", card,
            "audio", audio);
        return victory;
    }

    private static Stars Stars(GameObject holder, bool init, AudioSource audio)
    {
        // Uses the holder's own transform as the star and its single Image as the fill. init is
        // true only for the cart's counter.
        var stars = holder.AddComponent<Stars>();
        stars.star = holder.transform;
        return Host.Set(stars,
            "starsCount", Add<TextMeshProUGUI>("Count", holder.transform),
            "init", init,
            "fillImage", new[] { holder.AddComponent<Image>() },
            "audio", audio);
    }

    private static BulletCard Card(Transform prefabs)
    {
        // Builds the card template under the inactive prefabs: Count text and Icon sit under Face,
        // and Selected and Empty are marker objects.
        var card = Make("Card", prefabs);
        card.AddComponent<Button>();
        var background = Add<Image>("Background", card.transform);
        var face = Make("Face", card.transform).transform;
        return Host.Set(card.AddComponent<BulletCard>(),
            "bulletsCount", Add<Text>("Count", face),
            "bulletImage", Add<Image>("Icon", face),
            "bgImage", background,
            "bgImageShadow", background.gameObject.AddComponent<Shadow>(),
            "selectImage", Make("Selected", card.transform),
            "greyImage", Make("Empty", card.transform));
    }

    private static Bullet Bullet(string name, bool infinite, int dropChance, BombTrigger bomb, GameObject aim)
    {
        var bullet = Asset<Bullet>(name);
        bullet.bulletName = name;
        bullet.icon = Asset<Sprite>(name + " icon");
        bullet.infinite = infinite;
        bullet.dropChance = dropChance;
        bullet.bullet = bomb;
        bullet.aim = aim;
        bullet.startSound = Asset<AudioClip>(name + " launch");
        // A shot lands on its aim point after one second.
        bullet.force = 1;
        bullet.up = 4.905f;
        bullet.aimSpeed = 1;
        bullet.stepCount = 20;
        return bullet;
    }

    private static Catapult Catapult(string name, float x, Transform parent = null)
    {
        var catapult = Add<Catapult>(name, parent);
        catapult.transform.localPosition = new Vector3(x, 0, 0);
        // Places the ball holder and the shoot point at the same spot, 1.5 above the catapult's
        // base.
        catapult.ballHolder = Make("Ball holder", catapult.transform, new Vector3(0, 1.5f, 0)).transform;
        catapult.startShootPoint = Make("Shoot point", catapult.transform, new Vector3(0, 1.5f, 0)).transform;
        return catapult;
    }

    // Blocks stand in columns of two away from the field, the last column one high.
    private static Transform Castle(string side, float x, int away, int blocks)
    {
        var castle = Make(side + " castle", null, new Vector3(x, 0, 0)).transform;
        for (var i = 0; i < blocks; i++)
        {
            // x moves by away every two blocks, and y alternates 0.5 and 1.5. For five blocks with
            // away -1: x 0, 0, -1, -1, -2 and heights 0.5, 1.5, 0.5, 1.5, 0.5.
            Box($"{side} block {i + 1}", castle, new Vector3(i / 2 * away, i % 2 + 0.5f, 0)).gameObject.layer = BuildingLayer;
        }

        return castle;
    }

    private static GameObject Effect(string name, Transform prefabs)
    {
        var effect = Make(name, prefabs);
        effect.AddComponent<AutoDestroy>().delayTime = 1;
        return effect;
    }

    private static BoxCollider Box(string name, Transform parent, Vector3 position) => Make(name, parent, position).AddComponent<BoxCollider>();

    /// <summary>
    /// Creates assets as plain named objects with no game object.
    /// </summary>
    private static T Asset<T>(string name) where T : Object, new() => new T { name = name };

    private static T Add<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    private static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        // Keeps local values with false; a null parent makes a root object.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }
}
