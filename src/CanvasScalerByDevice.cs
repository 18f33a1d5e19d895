/*
 * Sets the Canvas Scaler factor once at start from screen DPI: 1 below 200, 2 below 400, otherwise
 * 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerByDevice : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(Screen.dpi < 200) {
			GetComponent<CanvasScaler>().scaleFactor = 1;
		} else if(Screen.dpi < 400) {
			GetComponent<CanvasScaler>().scaleFactor = 2;
		} else {
			GetComponent<CanvasScaler>().scaleFactor = 3;
		}

	}

}
