/*
 * Drives the game headlessly through xUnit. Host advances frames and game time, Scenes sets up the
 * phone and the level scenes, and Host.Get reads private fields by name so the tests can check
 * inner state. The constructor resets everything before each test. StartGame loads the Loader
 * scene and waits until the GameManager is playing. Log captures console output, where the Android
 * bridge prints lines starting "[android]". PlayerPrefs, the console and the singletons are shared
 * static state, so the tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the phone afresh and plays through the scenes of example/.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test.
    /// Scenes.Phone(0) comes after Host.Reset so the phone it sets up is not cleared.
    /// </summary>
    public GameTests()
    {
        Host.Reset();
        // The argument comes back later as AndroidInterface.channelId; the bridge test passes 2
        // and reads 2.
        Scenes.Phone(0);
        Scenes.Register();
    }

    /// <summary>
    /// May be null between scenes, so callers test it as a Unity object before using it.
    /// </summary>
    private static GameManager Game => GameManager.Instance;

    private static void StartGame()
    {
        Application.LoadLevel("Loader");
        // Gives the loader up to 5 seconds of game time. The bool conversion of Game guards
        // against a missing or destroyed manager before IsPlaying is read.
        Host.Run(5, () => Game && Game.IsPlaying);
        Host.Frame();
    }

    /// <summary>
    /// Returns everything the action writes to the console.
    /// </summary>
    private static string Log(Action action)
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally so a failing assertion inside the action does not leave later
            // tests writing into this buffer.
            Console.SetOut(output);
        }

        return log.ToString();
    }

    /// <summary>
    /// Reads the private field "aiCastle" or "playerCastle"; each child is one block, so childCount
    /// counts the blocks left standing.
    /// </summary>
    private static Transform Castle(string side) => Host.Get<Transform>(Game, side + "Castle");

    /// <summary>
    /// Plays a full aimed drag at the target, advancing one frame at each step.
    /// </summary>
    private static void ShootAt(Vector3 target) => Scenes.PlayerShot(target, () => Host.Frame());

    /// <summary>
    /// First throws if no card carries that bullet name.
    /// </summary>
    private static BulletCard Card(string name) => BulletSelector.Instance.GetComponentsInChildren<BulletCard>().First(c => c.Bullet.bulletName == name);

    private static string Count(BulletCard card) => Host.Get<Text>(card, "bulletsCount").text;

    /// <summary>
    /// The bullet the player's next shot will use, read from the shooter's private field.
    /// </summary>
    private static Bullet PlayerBullet => Host.Get<Bullet>(Game.Shooter, "playerBullet");

    [Fact]
    public void LoaderShowsTheChannelLogoAndLoadsTheGame()
    {
        // Channel 1 should make the loader show logoImage[1].
        Scenes.Phone(1);
        Application.LoadLevel("Loader");
        Host.Run(0.05f);
        var loader = Object.FindObjectOfType<Loader>();
        Assert.Same(loader.logoImage[1], loader.logo.sprite);
        // The loader stores a default name before the player enters one.
        Assert.Equal("您", PlayerPrefs.GetString("PlayerName"));
        Host.Run(1, () => Game);
        Assert.True(Game);
    }

    [Fact]
    public void ShortNameFlashesTheErrorAndALongerOneIsSaved()
    {
        Application.LoadLevel("Loader");
        Host.Run(0.05f);
        var loader = Object.FindObjectOfType<Loader>();
        var play = loader.GetComponentsInChildren<Button>()[0].onClick;
        loader.playerName.text = "ab";
        play.Invoke();
        Host.Run(0.05f);
        // The error text's alpha rises after the failed attempt, and the saved name is unchanged.
        Assert.True(loader.error.color.a > 0.5f);
        Assert.Equal("您", PlayerPrefs.GetString("PlayerName"));
        // Three characters pass where two did not, and the name is saved at once, before any frame
        // runs.
        loader.playerName.text = "Abe";
        play.Invoke();
        Assert.Equal("Abe", PlayerPrefs.GetString("PlayerName"));
        Host.Run(1, () => Game);
        Assert.True(Game);
    }

    [Fact]
    public void LevelStartBuildsTheCardsAndLoadsBothCatapults()
    {
        // Sets the private static flag by reflection before the level starts, so the shooter reads
        // it during setup.
        typeof(Shoot).GetField("dragToTap", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        var log = Log(StartGame);
        Assert.Contains("[android] GameStart()", log);
        var cards = BulletSelector.Instance.GetComponentsInChildren<BulletCard>();
        // Cards appear in this order, and the first one, Stone, starts selected.
        Assert.Equal(new[] { "Stone", "Fire", "Ice" }, cards.Select(c => c.Bullet.bulletName));
        Assert.True(Host.Get<GameObject>(cards[0], "selectImage").activeSelf);
        // Both catapults start with one ball loaded.
        Assert.Equal(1, Host.Get<Catapult>(Game.Shooter, "playerShooter").ballHolder.childCount);
        Assert.Equal(1, Host.Get<Catapult>(Game.Shooter, "AIshooter").ballHolder.childCount);
        Assert.True(Host.Get<Text>(Game.Shooter, "dragToTapText").gameObject.activeSelf);
        Assert.True(Game.Shooter.interactable);
    }

    [Fact]
    public void PlayerShotLeavesWithTheAimedForceAndUsesAmmo()
    {
        // Two Fire shots are saved before the level reads its ammo.
        PlayerPrefs.SetInt("Fire", 2);
        StartGame();
        Card("Fire").GetComponent<Button>().onClick.Invoke();
        var shoot = Game.Shooter;
        var catapult = Host.Get<Catapult>(shoot, "playerShooter");
        var traced = false;
        Scenes.PlayerShot(Castle("ai").GetChild(0).position, () =>
        {
            Host.Frame();
            var line = Host.Get<LineRenderer>(shoot, "_lr");
            // The trajectory line counts as drawn if it was enabled with at least two points on
            // any frame of the drag.
            traced |= line && line.enabled && line.positionCount > 1;
        });
        // The bullet's Rigidbody stops being kinematic once it is fired.
        Host.Run(1, () => !Host.Get<Rigidbody>(shoot, "_rb").isKinematic);
        Assert.True(traced);
        // Aiming at the AI castle turns the catapult to a yaw of about 90 degrees.
        Assert.InRange(catapult.transform.eulerAngles.y, 80, 100);
        // The launch velocity equals the force the shooter stored, so the force acts as a direct
        // change of speed.
        Assert.Equal(Host.Get<Vector3>(shoot, "_forceApplied"), Host.Get<Rigidbody>(shoot, "_rb").velocity);
        var audio = Host.Get<AudioSource>(shoot, "audio");
        Assert.Same(Card("Fire").Bullet.startSound, audio.clip);
        Assert.True(audio.isPlaying);
        // Firing uses one shot: the saved count goes from 2 to 1, and the card text shows the
        // same.
        Assert.Equal(1, PlayerPrefs.GetInt("Fire"));
        Assert.Equal("1", Count(Card("Fire")));
    }

    [Fact]
    public void HitSmashesTheBlockVibratesReloadsAndPassesTheTurn()
    {
        StartGame();
        var block = Castle("ai").GetChild(0);
        var log = Log(() =>
        {
            ShootAt(block.position);
            Host.Run(3, () => !block);
        });
        Assert.False(block);
        // The AI castle starts with three blocks, so one hit leaves two.
        Assert.Equal(2, Castle("ai").childCount);
        Assert.Contains("[android] vibrate(createOneShot(100, -1))", log);
        // The turn passes to the AI, which makes the shooter non-interactable, and the player's
        // catapult is reloaded.
        Host.Run(3, () => !Game.Shooter.interactable);
        Assert.False(Game.Shooter.interactable);
        Assert.Equal(1, Host.Get<Catapult>(Game.Shooter, "playerShooter").ballHolder.childCount);
    }

    [Fact]
    public void AiAimsAtThePlayersCastleAndSmashesABlock()
    {
        StartGame();
        // A shot at this point hits no block, so only the turn changes.
        ShootAt(new Vector3(0, 0, -5));
        Host.Run(5, () => !Game.Shooter.interactable);
        // The player castle starts with five blocks, and the AI's shot takes it to four.
        Assert.Equal(5, Castle("player").childCount);
        Host.Run(30, () => Game.Shooter.interactable);
        Assert.Equal(4, Castle("player").childCount);
        Assert.True(Game.IsPlaying);
    }

    [Fact]
    public void CardsShowTheirCountsSelectTheirBulletAndSaveUnderItsName()
    {
        PlayerPrefs.SetInt("Fire", 2);
        StartGame();
        // Stone has unlimited ammo, so its card shows a fixed string instead of a number.
        Assert.Equal("无限.", Count(Card("Stone")));
        Assert.Equal("2", Count(Card("Fire")));
        Card("Fire").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Fire", PlayerBullet.bulletName);
        Assert.True(Host.Get<GameObject>(Card("Fire"), "selectImage").activeSelf);
        Assert.False(Host.Get<GameObject>(Card("Stone"), "selectImage").activeSelf);
        // AddBullet adds to the saved count: 2 + 3 = 5.
        BulletSelector.Instance.AddBullet("Fire", 3);
        Assert.Equal(5, PlayerPrefs.GetInt("Fire"));
        Assert.True(BulletSelector.Instance.CanShootThatBullet("Fire"));
        Assert.False(BulletSelector.Instance.HasNoBoosters());
    }

    [Fact]
    public void EmptyCardShakesAndStaysUnselected()
    {
        StartGame();
        // Child 1 is the part of the card that shakes; a shift past x = 1 within ten frames counts
        // as the shake.
        var face = Card("Ice").transform.GetChild(1);
        var moved = false;
        Card("Ice").GetComponent<Button>().onClick.Invoke();
        for (var i = 0; i < 10; i++)
        {
            Host.Frame();
            moved |= face.localPosition.x > 1;
        }

        Assert.True(moved);
        Assert.False(Host.Get<GameObject>(Card("Ice"), "selectImage").activeSelf);
        // The selection stays on Stone, and with no Fire or Ice saved, HasNoBoosters is true.
        Assert.Equal("Stone", PlayerBullet.bulletName);
        Assert.False(BulletSelector.Instance.CanShootThatBullet("Ice"));
        Assert.True(BulletSelector.Instance.HasNoBoosters());
    }

    [Fact]
    public void BoosterAtZeroHandsTheSelectionToTheFirstCard()
    {
        // One Fire shot, so this single shot takes the count to zero.
        PlayerPrefs.SetInt("Fire", 1);
        StartGame();
        Card("Fire").GetComponent<Button>().onClick.Invoke();
        ShootAt(Castle("ai").GetChild(0).position);
        Host.Run(1, () => PlayerPrefs.GetInt("Fire") == 0);
        Assert.Equal(0, PlayerPrefs.GetInt("Fire"));
        // When Fire reaches zero, the selection goes back to the first card, Stone.
        Assert.Equal("Stone", PlayerBullet.bulletName);
        Assert.True(Host.Get<GameObject>(Card("Stone"), "selectImage").activeSelf);
    }

    [Fact]
    public void WinPaysStarsFillsTheCartGrantsCardsAndLoadsTheNextLevel()
    {
        // Program.Main plays a whole winning run and returns 0 as its exit code.
        var log = Log(() => Assert.Equal(0, Program.Main()));
        Assert.Contains("end screen: win", log);
        Assert.Contains("stars won: x3", log);
        Assert.Contains("cart: 3/3", log);
        Assert.Contains("card granted:", log);
        Assert.Equal(1, PlayerPrefs.GetInt("level"));
        Assert.Equal(1, PlayerPrefs.GetInt("guide"));
        // Winning 3 stars fills the 3-star cart, which opens and leaves 0 stars saved, and the
        // cart grants a Fire or Ice card.
        Assert.Equal(0, PlayerPrefs.GetInt("Stars"));
        Assert.True(PlayerPrefs.GetInt("Fire") + PlayerPrefs.GetInt("Ice") > 0);
        Assert.EndsWith("[android] Quit()", log.Trim());
    }

    [Theory]
    [InlineData(0, 2, false, 2)]
    [InlineData(2, 3, true, 2)]
    public void CartOpensOnlyAtTheThresholdAndKeepsTheOverflow(int saved, int won, bool opens, int left)
    {
        PlayerPrefs.SetInt("Stars", saved);
        StartGame();
        var victory = Object.FindObjectOfType<Victory>();
        // Child 3 of the cart is the lid, and its scale going above 1.2 counts as opening.
        var lid = Host.Get<Transform>(victory, "cart").GetChild(3);
        var opened = false;
        victory.Win(won);
        Host.Run(30, () =>
        {
            opened |= lid && lid.localScale.x > 1.2f;
            // Waits until the next level has been recorded.
            return PlayerPrefs.GetInt("level") == 1;
        });
        Assert.Equal(opens, opened);
        Assert.Equal(left, PlayerPrefs.GetInt("Stars"));
    }

    [Fact]
    public void ReadyRewardedAdKeepsTheBoosterOnScreen()
    {
        StartGame();
        // With a rewarded ad ready, the win waits on the booster offer instead of moving on.
        AdsManager.Instance.rewardedAdReady = true;
        var manager = Game;
        Object.FindObjectOfType<Victory>().Win(1);
        Host.Run(20);
        Assert.True(Host.Get<GameObject>(Object.FindObjectOfType<Victory>(), "victoryBooster").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("level"));
        // After 20 seconds, the level is still 0 and the scene was not reloaded.
        Assert.Same(manager, Game);
    }

    [Fact]
    public void LossShowsTheDeathSceneGivesAConsolationCardAndReloads()
    {
        StartGame();
        var castle = Castle("player");
        // Keeps only child 0, so one AI hit destroys the player's last block. Unity's Destroy
        // waits until the end of the frame, so the loop over the children stays valid.
        foreach (Transform block in castle)
        {
            if (block != castle.GetChild(0))
            {
                Object.Destroy(block.gameObject);
            }
        }

        var manager = Game;
        var victory = Object.FindObjectOfType<Victory>();
        var dead = Host.Get<Catapult>(victory, "deathCatapult").transform;
        ShootAt(new Vector3(0, 0, -5));
        Host.Run(40, () => Host.Get<GameObject>(victory, "losePanel").activeSelf);
        Assert.False(Game.IsPlaying);
        Assert.Equal(0, castle.childCount);
        var shrunk = false;
        Host.Run(10, () =>
        {
            shrunk |= dead && dead.localScale.x < 0.5f;
            // The death catapult shrinks on the lose screen before the scene reloads with a new
            // manager.
            return Game != manager;
        });
        Assert.True(shrunk);
        Assert.True(Game && Game != manager);
        Assert.Equal(0, PlayerPrefs.GetInt("level"));
        // A loss keeps level 0 and grants exactly one Fire or Ice card.
        Assert.Equal(1, PlayerPrefs.GetInt("Fire") + PlayerPrefs.GetInt("Ice"));
    }

    [Fact]
    public void SettingsTogglesAreSavedAndApplied()
    {
        StartGame();
        // Turning these toggles on mutes the sound and sets the saved Vibro flag to 1.
        Host.Get<Toggle>(Settings.Instance, "soundToggle").isOn = true;
        Host.Get<Toggle>(Settings.Instance, "vibroToggle").isOn = true;
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("Vibro"));
        AudioListener.volume = 1;
        var manager = Game;
        Game.ReloadScene();
        Host.Run(1, () => Game != manager && Game.IsPlaying);
        // After a reload, the saved settings are applied again: volume goes back to 0, and both
        // IsSound and IsVibro read false.
        Assert.Equal(0, AudioListener.volume);
        Assert.False(Settings.Instance.IsSound);
        Assert.False(Settings.Instance.IsVibro);
        var log = Log(() =>
        {
            ShootAt(Castle("ai").GetChild(0).position);
            Host.Run(3, () => !Game.Shooter.interactable);
        });
        Assert.Equal(2, Castle("ai").childCount);
        // With vibration off, a hit logs no vibrate call.
        Assert.DoesNotContain("vibrate", log);
    }

    [Fact]
    public void AndroidBridgeReadsThePhoneQuitsOnBackAndPlaysAds()
    {
        Scenes.Phone(2);
        // The contact flag the Java side reports appears as AndroidInterface.contactUsControl.
        AndroidJavaObject.ContactUs = true;
        var played = false;
        var log = Log(() =>
        {
            StartGame();
            AndroidInterface.Instance.PlayAd(() => played = true);
            // The Escape key is the Android back button, and it makes the bridge call Quit.
            Host.Key(KeyCode.Escape);
            Host.Frame();
        });
        Assert.Equal(2, AndroidInterface.channelId);
        Assert.True(AndroidInterface.contactUsControl);
        Assert.True(played);
        Assert.Contains("[android] PlayAd()", log);
        Assert.Contains("[android] Quit()", log);
    }

    [Fact]
    public void ApiLevelPicksVibrationEffectOrThePlainVibrate()
    {
        Vibration.Init();
        // The default system info reports an API level that uses the VibrationEffect calls.
        Assert.Contains("[android] vibrate(createOneShot(100, -1))", Log(() => Vibration.Vibrate(100)));
        Assert.Contains("[android] vibrate(createWaveform([0, 50, 50, 50], -1))", Log(Vibration.VibrateNope));
        // At API 25, the plain vibrate overloads are used instead of the create calls.
        SystemInfo.operatingSystem = "Android OS 7.1 / API-25 (NMF26F)";
        var log = Log(() =>
        {
            Vibration.VibratePeek();
            Vibration.VibrateNope();
        });
        Assert.Contains("[android] vibrate(100)", log);
        Assert.Contains("[android] vibrate([0, 50, 50, 50], -1)", log);
        Assert.DoesNotContain("create", log);
        // On any platform other than Android, nothing reaches the Android bridge.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.DoesNotContain("[android]", Log(Vibration.VibratePeek));
    }

    [Fact]
    public void AiBulletFollowsTheDropRoll()
    {
        StartGame();
        // Rolls below 70 give Stone, 70–89 give Fire, and 90–99 give Ice; 100 falls outside every
        // band and gives Stone again.
        var names = new[] { 0, 69, 70, 89, 90, 99, 100 }.Select(roll => GameDB.Instance.GetBulletForDrop(roll).bulletName);
        Assert.Equal(new[] { "Stone", "Stone", "Fire", "Fire", "Ice", "Ice", "Stone" }, names);
    }

    [Fact]
    public void GuideHidesOnceSeen()
    {
        StartGame();
        Assert.True(Object.FindObjectOfType<Guide>());
        // Once the saved guide flag is 1, a reload leaves out the guide.
        PlayerPrefs.SetInt("guide", 1);
        Game.ReloadScene();
        Host.Run(0.1f);
        Assert.False(Object.FindObjectOfType<Guide>());
    }

    [Fact]
    public void SmallPartsDoTheirWork()
    {
        var go = new GameObject("Parts");
        // Stays inactive while the fields are wired, so the components only start once their
        // references are set.
        go.SetActive(false);
        var knob = go.AddComponent<KnobManagement>();
        knob.KnobValue = go.AddComponent<Text>();
        knob.SetKnobValue = go.AddComponent<InputField>();
        knob.Knob = go.AddComponent<UI_Knob>();
        var rotator = new GameObject("Rotator").AddComponent<Rotator>();
        rotator.speed = 90;
        var lead = new GameObject("Lead").transform;
        var follower = Host.Set(new GameObject("Follower").AddComponent<TransformFollower>(), "lead", lead);
        go.AddComponent<AutoDestroy>().delayTime = 0.5f;
        go.SetActive(true);
        knob.SetKnobValue.text = "0.25";
        // The text 0.25 becomes a knob turn of 0.25 × 360 = 90 degrees about z.
        knob.UpdateKnobValue();
        lead.position = new Vector3(1, 2, 3);
        Host.Frame();
        Assert.Equal("0.25", knob.KnobValue.text);
        Assert.Equal(90, knob.Knob.transform.eulerAngles.z, 3);
        Assert.Equal(new Vector3(1, 2, 3), follower.transform.position);
        Host.Run(0.45f);
        // At 90 degrees per second, the first frame plus 0.45 s gives about 45 degrees.
        Assert.InRange(rotator.transform.eulerAngles.y, 40, 50);
        // The 0.5 s AutoDestroy delay has not yet passed; the next 0.1 s takes it past, and the
        // object is destroyed.
        Assert.True(go);
        Host.Run(0.1f);
        Assert.False(go);
        // OpenPP logs the privacy policy link it opens.
        Assert.Contains("OpenURL https://www.gamestudio.example/privacy-policy-castle-smashers", Log(new GameObject().AddComponent<OpenUrl>().OpenPP));
        // Get returns the same instance on every call.
        Assert.Same(Singleton<System.Text.StringBuilder>.Get(), Singleton<System.Text.StringBuilder>.Get());
    }
}
