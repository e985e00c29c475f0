using UnityEngine;

// A player's row on the scoreboard; GMData makes and fills it, commands keeps it as scp.
public class ScoreboardPlayer : MonoBehaviour
{
}
