using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of everything a player uses with the activate key. The player's brain calls TryActivate on a
/// press: a plain one activates at once, a channelled one (hold to use) starts a channel that runs
/// BeingChanneled every frame until channelTime has passed (then Activate) or it is ended early
/// (ActivateAbortion): by letting go of the activate key, or by the brain. Other machines get
/// activations through ForceActivate.
/// </summary>
public class Activatable : MonoBehaviour
{
    [System.NonSerialized] public shipManager sm;
    [System.NonSerialized] public shipPart sp;
    public string activateText;
    public bool channelled;
    // Seconds the key must be held before Activate; 0 keeps the channel until it is let go.
    public float channelTime;
    public float enemyTeamChannelSpeedMultiplier = 0.5f;
    // What a plain activation does (a contract display's board takes its contract).
    public UnityEvent onActivate = new UnityEvent();
    [System.NonSerialized] public bool channelling;
    [System.NonSerialized] public float channelProgress;
    protected playercontrol channeller;

    // The channel the local player holds (one at a time).
    public static Activatable localChannel;

    public virtual void Awake()
    {
        sp = GetComponent<shipPart>();
        if (sp)
        {
            sp.initialize += () => sm = transform.root.GetComponent<shipManager>();
        }
    }

    public bool TryActivate(playercontrol activator)
    {
        if (!channelled)
        {
            return Activate(activator);
        }
        if (localChannel)
        {
            localChannel.StopChannel();
        }
        localChannel = this;
        channeller = activator;
        channelling = true;
        channelProgress = 0f;
        StartChannel();
        StartCoroutine(Channel(UniversalInput.currentInput.GetButton(UniversalControl.activate)));
        return true;
    }

    // A channel begun with the activate key held ends when the key is let go; others (a station's
    // right click) are ended by whoever began them.
    IEnumerator Channel(bool byActivateKey)
    {
        while (channelling)
        {
            if (byActivateKey && !UniversalInput.currentInput.GetButton(UniversalControl.activate))
            {
                StopChannel();
                yield break;
            }
            BeingChanneled();
            yield return null;
        }
    }

    void EndChannel()
    {
        channelling = false;
        if (localChannel == this)
        {
            localChannel = null;
        }
    }

    public void StopChannel()
    {
        if (channelling)
        {
            ActivateAbortion(channeller);
        }
        // Also for overrides that do not call the base.
        EndChannel();
    }

    protected virtual void StartChannel()
    {
    }

    public virtual void BeingChanneled()
    {
        if (channelTime > 0f)
        {
            channelProgress += Time.deltaTime * GetConditionalChannelSpeedMultiplier(channeller) / channelTime;
            if (channelProgress >= 1f)
            {
                EndChannel();
                Activate(channeller);
            }
        }
    }

    public virtual void ActivateAbortion(playercontrol activator)
    {
        EndChannel();
    }

    public virtual bool Activate(playercontrol activator)
    {
        // A ship part activates on every machine through the server; anything else only here.
        if (sp)
        {
            activator.cmds.CallCmdActivate(sm.gameObject, sp.partNum);
        }
        else
        {
            ForceActivate();
        }
        return true;
    }

    public virtual void ForceActivate(commands c = null)
    {
        onActivate.Invoke();
    }

    public virtual void Deactivate(playercontrol activator)
    {
        if (channeller == activator)
        {
            StopChannel();
        }
    }

    public virtual float GetConditionalChannelSpeedMultiplier(playercontrol pc)
    {
        if (sm && !GMData.GMDataScript.AreTeamsAllied(pc.hpModule.team, sm.team))
        {
            return enemyTeamChannelSpeedMultiplier;
        }
        return 1f;
    }

    public virtual string GetNote()
    {
        return activateText;
    }

    public virtual void CrosshairEffects()
    {
        CrosshairManager.crosshair.actText.text = GetNote();
    }

    /// <summary>
    /// The HUD's default-controls help that a station swaps while it is used.
    /// </summary>
    public class menus : MonoBehaviour
    {
        public static menus mainMenu;
        public GameObject defaultControlsPilot;
        public GameObject defaultControlsMan;

        void Awake()
        {
            mainMenu = this;
        }
    }
}
