/*
 * Holds the bullets. GetBulletForDrop walks cumulative weights: 70, 20, 10 gives the second bullet
 * for rolls 70 to 89, and the first bullet past the end.
 */
using UnityEngine;

public class GameDB : SingletonMonoBehaviour<GameDB>
{
    public Bullet[] bullets;

    public Bullet GetBulletForDrop(int roll)
    {
        var chance = 0;
        foreach (var bullet in bullets)
        {
            chance += bullet.dropChance;
            if (roll < chance)
            {
                return bullet;
            }
        }

        return bullets[0];
    }
}
