/*
 * Holds the data for one kind of shot: looks, ball and aim templates, flight values, unlimited
 * flag and drop weight.
 */
using UnityEngine;

public class Bullet : ScriptableObject
{
    public string bulletName;
    public Sprite icon;
    public bool infinite;
    public BombTrigger bullet;
    public GameObject aim;
    public AudioClip startSound;
    public float force;
    public float up;
    public float aimSpeed;
    public int stepCount;
    public int dropChance;
}
