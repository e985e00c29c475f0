/*
 * Sets the renderer material's blur size to zero at start, then draws a GUI text box on every GUI
 * pass that shows the current value.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour {
	
	private float value;

    private void Start()
    {
		value = 0;
        transform.GetComponent<Renderer>().material.SetFloat ("_blurSizeXY", value);
    }

	void OnGUI()
	{
        GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value.ToString());
    }
	
}
