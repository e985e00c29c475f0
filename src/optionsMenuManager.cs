using UnityEngine;

public class optionsMenuManager : MonoBehaviour
{
    public float closeTime = 0.5f;

    RectTransform rect;

    public GameObject rightExtent; //should be set to be off the right edge of the screen and at the appropriate y height anchored to the right edge
    public GameObject leftExtent; //should be set to be off the left edge of the screen and at the appropriate y height anchored to the left edge

    Vector2 openPosition;
    Vector2 closedPosition;

    float transitionTime = 0.5f;

    public bool desiredState; //btrue for open, false for closed

    private void Awake()
    {
        transitionTime = closeTime;
        rect = gameObject.GetComponent<RectTransform>();
        openPosition = new Vector2(rect.localPosition.x, rect.localPosition.y);
        // The closed position is shifted left by (left - right) extent; with the extents placed as
        // described, the offset is negative and the panel slides right off the screen.
        closedPosition = new Vector2(rect.localPosition.x - (leftExtent.GetComponent<RectTransform>().localPosition.x - rightExtent.GetComponent<RectTransform>().localPosition.x), rect.localPosition.y);
    }


    public void toggleMenu(bool state)
    {
        desiredState = state;
    }

    //used when palette menu is open only
    public void moveToOpen()
    {
        desiredState = true;
        transitionTime = closeTime;
        rect.localPosition = openPosition;
    }

    //used only when palette menu is snapped away only
    public void moveToClosed()
    {
        desiredState = false;
        // transitionTime 0 means fully closed and closeTime means fully open; Update only animates
        // between these.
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
                // The last frame may push the ratio past 1; Vector2.Lerp clamps it, so the panel
                // stops at its open position.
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
