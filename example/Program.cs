/*
 * Boots the Android setup and both scene builders, loads Loader, then plays the level frame by
 * frame for at most 60000 frames. On the player's turn it performs a drag shot at the AI castle;
 * otherwise it lets one frame pass. Frame wraps Host.Frame and prints what changed: a newly
 * launched body, the blocks a destroyed ball took with it, and turn, end-screen and star text
 * through Show. When a different GameManager appears, Main prints the saved level, stars and
 * booster counts, presses Escape and returns 0. Running out of frames returns 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Starts the game as the Unity player would on the phone, plays as a player until the next level has loaded, then
// presses Back. Each line it prints reads what the game's code did.
public static class Program
{
    /// <summary>
    /// Holds the last state seen per label, which Show reads and writes. A null entry means the
    /// label was blank on the previous frame.
    /// </summary>
    private static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
    /// <summary>
    /// Holds bodies and cards that have already been printed. HashSet.Add returns false for one
    /// seen before, so each prints once.
    /// </summary>
    private static readonly HashSet<Object> reported = new HashSet<Object>();
    /// <summary>
    /// Holds the launched body; when it is destroyed, Frame reports what was smashed.
    /// </summary>
    private static Rigidbody _flying;
    /// <summary>
    /// Holds the last aim position seen. It is kept after the aim object is gone, so the shot line
    /// still has a point.
    /// </summary>
    private static Vector3 _aimPoint;

    public static int Main()
    {
        Scenes.Phone(1);
        Scenes.Register();
        Application.LoadLevel("Loader");
        Frame();
        Frame();
        Console.WriteLine("logo: " + Object.FindObjectOfType<Loader>().logo.sprite.name);
        GameManager level = null;
        for (var frames = 0; frames < 60000; frames++)
        {
            var manager = Object.FindObjectOfType<GameManager>();
            // Before Game loads, both values are null. While a scene reloads, the destroyed old
            // manager compares equal to null. So this fires only once a different live GameManager
            // exists, after a retry or the next level.
            if (!ReferenceEquals(level, null) && manager != level)
            {
                Frame();
                Console.WriteLine($"level {PlayerPrefs.GetInt("level")}: stars saved {PlayerPrefs.GetInt("Stars")}, boosters " +
                                  string.Join(", ", GameDB.Instance.bullets.Where(b => !b.infinite).Select(b => $"{b.bulletName} {PlayerPrefs.GetInt(b.bulletName)}")));
                Host.Key(KeyCode.Escape);
                Frame();
                return 0;
            }

            level = ReferenceEquals(level, null) ? manager : level;
            var shoot = manager ? manager.Shooter : null;
            // Shoots only while playing, when the Shoot is interactable, its _ai value is true and
            // no BombTrigger is held in bulletObj.
            if (shoot && manager.IsPlaying && shoot.interactable && Host.Get<bool>(shoot, "_ai") && !Host.Get<BombTrigger>(shoot, "bulletObj"))
            {
                // Targets the first block of the AI castle. Passing Frame in means every step of
                // the drag prints too.
                Scenes.PlayerShot(Host.Get<Transform>(manager, "aiCastle").GetChild(0).position, Frame);
            }
            else
            {
                Frame();
            }
        }

        Console.WriteLine("the level did not end");
        return 1;
    }

    private static void Frame()
    {
        var shoot = Object.FindObjectOfType<Shoot>();
        var aim = shoot ? Host.Get<GameObject>(shoot, "_aim") : null;
        _aimPoint = aim ? aim.transform.position : _aimPoint;
        // Takes the block names before the frame. BombTrigger destroys the hit block and the ball
        // in one OnHit call, so the names missing on the frame the ball vanishes are what that hit
        // smashed.
        var before = Blocks();
        Host.Frame();
        var manager = Object.FindObjectOfType<GameManager>();
        if (!manager)
        {
            return;
        }

        var body = Host.Get<Rigidbody>(manager.Shooter, "_rb");
        // Treats a non-kinematic body not yet reported as a fresh launch. Interactable tells
        // whether the player or the AI shot it.
        if (body && !body.isKinematic && reported.Add(body))
        {
            _flying = body;
            Console.WriteLine($"shot: {(manager.Shooter.interactable ? "player" : "AI")} aims at {_aimPoint}, force {Host.Get<Vector3>(manager.Shooter, "_forceApplied")}");
        }

        // The reference is still set, but Unity-style null says the object was destroyed.
        if (!ReferenceEquals(_flying, null) && !_flying)
        {
            _flying = null;
            var smashed = before.Except(Blocks()).ToList();
            Console.WriteLine("hit: " + (smashed.Count == 0 ? "no block smashed" : "smashed " + string.Join(", ", smashed)));
        }

        var victory = Object.FindObjectOfType<Victory>();
        var won = Host.Get<TextMeshProUGUI>(victory, "victoryStars");
        // Gives null while not playing, so nothing prints. Because the null is recorded, the same
        // turn prints again when play resumes.
        Show("turn", manager.IsPlaying ? manager.Shooter.interactable ? "player" : "AI" : null);
        Show("end screen", Host.Get<GameObject>(victory, "winPanel").activeSelf ? "win" : Host.Get<GameObject>(victory, "losePanel").activeSelf ? "lose" : null);
        Show("stars won", won.gameObject.activeSelf ? won.text : null);
        Show("stars", Host.Get<TextMeshProUGUI>(Host.Get<Stars>(victory, "stars"), "starsCount").text);
        Show("cart", Host.Get<TextMeshProUGUI>(Host.Get<Stars>(victory, "cartStars"), "starsCount").text);
        // GetComponentsInChildren finds only cards in active hierarchies, so cards print once
        // their panel shows, and only once each.
        foreach (var card in victory.GetComponentsInChildren<BulletCard>().Where(c => reported.Add(c)))
        {
            Console.WriteLine($"card granted: {card.Bullet.bulletName} {Host.Get<Text>(card, "bulletsCount").text}");
        }
    }

    private static void Show(string what, string state)
    {
        // Empty states never print, and repeats stay quiet. For example, turn values player,
        // player, AI print two lines.
        if (!string.IsNullOrEmpty(state) && (!shown.TryGetValue(what, out var last) || last != state))
        {
            Console.WriteLine($"{what}: {state}");
        }

        shown[what] = state;
    }

    private static List<string> Blocks()
    {
        var manager = Object.FindObjectOfType<GameManager>();
        // Lists the names of all direct children of both castles. With no GameManager, as in
        // Loader, the list is empty.
        return manager
            ? new[] { "playerCastle", "aiCastle" }.SelectMany(c => Host.Get<Transform>(manager, c).Cast<Transform>()).Select(b => b.name).ToList()
            : new List<string>();
    }
}
