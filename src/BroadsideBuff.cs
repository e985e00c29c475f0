/*
 * Once on initialize, adds bonusHP to current and maximum hp when the part's rotated forward axis
 * lies within about 25 degrees of local right or left.
 */
using UnityEngine;

public class BroadsideBuff : MonoBehaviour
{
    [SerializeField]
    private Vector3 forwardDirection = Vector3.forward;
    [SerializeField]
    private int bonusHP = 600;

    private shipPart sp;

    private void Awake()
    {
        sp = GetComponent<shipPart>();
        sp.initialize += ApplyBuff;
    }

    private void ApplyBuff()
    {
        if (Mathf.Abs(Vector3.Dot(transform.localRotation * forwardDirection, Vector3.right)) > 0.9f)
        {
            sp.hp += bonusHP;
            sp.props.maxHp += bonusHP;
        }
    }
}
