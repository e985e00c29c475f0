/*
 * Keeps one unserialized runtime integer, backupCt, starting at -1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class hitpoints : MonoBehaviour
{
    [System.NonSerialized] public int backupCt = -1;
}
