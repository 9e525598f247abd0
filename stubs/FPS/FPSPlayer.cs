// Working replacement of the first-person kit's FPSPlayer (not the kit's code): the player's hit points, as this game uses them.
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100f;
    public float maximumHitPoints = 100f;

    // This game's copy keeps the health bar and the game over of levelManager.
    void Update()
    {
        Singlton<levelManager>.Instance.playerHealth.fillAmount = hitPoints / maximumHitPoints;
    }

    public void HealPlayer(float healAmt, bool isHitPointMax)
    {
        hitPoints = Mathf.Clamp(hitPoints + healAmt, 0f, maximumHitPoints);
    }

    public void ApplyDamage(float damage, Transform attacker, bool isMeleeDamage)
    {
        if (hitPoints <= 0f)
        {
            return;
        }
        hitPoints = Mathf.Clamp(hitPoints - damage, 0f, maximumHitPoints);
        if (hitPoints <= 0f)
        {
            Singlton<levelManager>.Instance.isGameOver = true;
            Singlton<levelManager>.Instance.GameOver(1);
        }
    }
}
