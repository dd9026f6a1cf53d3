/*
 * Runs one level. Start opens play on the player's turn and reports GameStart to Android. OnHit
 * destroys the object hit only if it is a direct child of either castle, then starts NextTurn.
 * After turnDelay, NextTurn ends the level when a castle is empty, or hands the turn over. The
 * level number lives in PlayerPrefs; LoadNext raises it, sets the guide flag and reloads Game.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : SingletonMonoBehaviour<GameManager>
{
    [SerializeField] private Shoot shooter;
    [SerializeField] private Victory victory;
    [SerializeField] private Transform playerCastle;
    [SerializeField] private Transform aiCastle;
    [SerializeField] private int starsToUnlock = 3;
    [SerializeField] private Enviroment[] enviroments;
    [SerializeField] private float turnDelay = 1f;

    public Shoot Shooter => shooter;
    public bool IsPlaying { get; private set; }
    /// <summary>
    /// For example, level 3 with two environments gives index 1.
    /// </summary>
    public Enviroment CurrentEnv => enviroments[PlayerPrefs.GetInt("level") % enviroments.Length];

    private void Start()
    {
        IsPlaying = true;
        shooter.Init(true);
        shooter.interactable = true;
        AndroidInterface.Instance.GameStart();
    }

    public int GetNumStarsToUnlock()
    {
        return starsToUnlock;
    }

    public Bullet GetRandomBullet()
    {
        var boosters = Boosters();
        return boosters[Random.Range(0, boosters.Length)];
    }

    public Dictionary<Bullet, int> GetRewards()
    {
        // Gives each limited bullet 0, 1 or 2, because Unity's int Random.Range leaves out the
        // upper bound.
        return Boosters().ToDictionary(bullet => bullet, bullet => Random.Range(0, 3));
    }

    private Bullet[] Boosters()
    {
        return GameDB.Instance.bullets.Where(bullet => !bullet.infinite).ToArray();
    }

    public void ReloadScene()
    {
        Application.LoadLevel("Game");
    }

    public void LoadNext()
    {
        PlayerPrefs.SetInt("level", PlayerPrefs.GetInt("level") + 1);
        PlayerPrefs.SetInt("guide", 1);
        ReloadScene();
    }

    public void OnHit(GameObject target)
    {
        // Any hit ends the turn, even on the ground; only castle blocks are destroyed.
        if (target.transform.parent == playerCastle || target.transform.parent == aiCastle)
        {
            Destroy(target);
        }

        StartCoroutine(NextTurn());
    }

    private IEnumerator NextTurn()
    {
        yield return new WaitForSeconds(turnDelay);
        // Checks the AI castle first, so if both castles are empty the player wins.
        if (aiCastle.childCount == 0)
        {
            IsPlaying = false;
            // Stars are the player's remaining blocks, capped at three.
            victory.Win(Mathf.Min(playerCastle.childCount, 3));
        }
        else if (playerCastle.childCount == 0)
        {
            IsPlaying = false;
            victory.Lose();
        }
        else
        {
            // Reload receives the turn flag before it flips.
            shooter.Reload(shooter.interactable);
            shooter.interactable = !shooter.interactable;
        }
    }
}
