using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD crosshair: the note of what is looked at, tool tips, the centre dot, hit markers and the
/// bloom (spread) scale.
/// </summary>
public class CrosshairManager : MonoBehaviour
{
    public static CrosshairManager crosshair;
    public Text actText;
    public Text toolTip;
    public GameObject dot;
    public GameObject hitMarker;
    public GameObject playerHitMarker;
    public Transform bloom;
    public bool showToolTips = true;
    public float baseBloomMult = 1f;
    public float hitMarkerTime = 0.2f;
    float hitTimer;
    float playerHitTimer;
    float toolTipTimer;
    bool toolTipPersistent = true;

    void Awake()
    {
        crosshair = this;
    }

    /// <summary>
    /// A persistent tip stays until the next one; otherwise it is cleared after time seconds.
    /// </summary>
    public void SetToolTip(string text, float time = 0f, bool persistent = true)
    {
        toolTip.text = showToolTips ? text : string.Empty;
        toolTipTimer = time;
        toolTipPersistent = persistent;
    }

    public void ToggleDot(bool on)
    {
        dot.SetActive(on);
    }

    public void HitMarker()
    {
        hitMarker.SetActive(true);
        hitTimer = hitMarkerTime;
    }

    public void PlayerHitMarker()
    {
        playerHitMarker.SetActive(true);
        playerHitTimer = hitMarkerTime;
    }

    void Update()
    {
        if (hitTimer > 0f && (hitTimer -= Time.deltaTime) <= 0f)
        {
            hitMarker.SetActive(false);
        }
        if (playerHitTimer > 0f && (playerHitTimer -= Time.deltaTime) <= 0f)
        {
            playerHitMarker.SetActive(false);
        }
        if (!toolTipPersistent && (toolTipTimer -= Time.deltaTime) <= 0f)
        {
            toolTip.text = string.Empty;
            toolTipPersistent = true;
        }
        bloom.localScale = Vector3.one * baseBloomMult;
    }
}
