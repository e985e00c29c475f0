using UnityEngine;
using UnityEngine.UI;

// One player's row on the match scoreboard: who it is and what they did.
public class ScoreboardPlayer : MonoBehaviour
{
    public playerHP player;
    public Text nameText, scoreText;
    public float damage, healing, friendlyDamage;
    public int kills;

    public float score => damage + healing + kills * 1000f - friendlyDamage;

    public void Refresh()
    {
        if (nameText && player) nameText.text = (player.isCaptain ? "* " : "") + player.alias;
        if (scoreText) scoreText.text = Mathf.RoundToInt(score) + "  (" + kills + ")";
    }
}
