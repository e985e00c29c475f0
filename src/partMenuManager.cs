using UnityEngine;

public class partMenuManager : MonoBehaviour
{
    public float closeTime = 0.25f;

    RectTransform rect;

    public GameObject rightExtent; //should be set to be off the right edge of the screen and at the appropriate y height anchored to the right edge
    public GameObject leftExtent; //should be set to be off the left edge of the screen and at the appropriate y height anchored to the left edge

    Vector2 openPosition;
    Vector2 closedPosition;

    float transitionTime = 0.25f;

    public bool desiredState; //btrue for open, false for closed

    private void Awake()
    {
        transitionTime = closeTime;
        rect = gameObject.GetComponent<RectTransform>();
        openPosition = new Vector2(rect.localPosition.x, rect.localPosition.y);
        // Shifted left by (right - left) extent, so this panel slides off to the left, the
        // opposite of the options panel.
        closedPosition = new Vector2(rect.localPosition.x - (rightExtent.GetComponent<RectTransform>().localPosition.x - leftExtent.GetComponent<RectTransform>().localPosition.x), rect.localPosition.y);
    }


    public void toggleMenu(bool state)
    {
        desiredState = state;
    }

    //used when parts menu is open only
    public void moveToOpen()
    {
        desiredState = true;
        transitionTime = closeTime;
        rect.localPosition = openPosition;
    }

    //used only when parts menu is snapped away only
    public void moveToClosed()
    {
        desiredState = false;
        transitionTime = 0;
        rect.localPosition = closedPosition;
    }

    private void Update()
    {
        if (desiredState)
        {
            //if we want to open
            if (transitionTime < closeTime)
            {
                //if we are at all closed, continue transition
                transitionTime += Time.deltaTime;
                // Opening adds deltaTime until closeTime; Lerp clamps any overshoot.
                rect.localPosition = Vector2.Lerp(closedPosition, openPosition, transitionTime / closeTime);
            }
        }
        else
        {
            if (transitionTime > 0)
            {
                transitionTime -= Time.deltaTime;
                rect.localPosition = Vector2.Lerp(closedPosition, openPosition, transitionTime / closeTime);
            }
        }
    }
}
