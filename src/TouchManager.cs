using UnityEngine;
using UniRx;

/// <summary>
/// Turns drags into swipe codes on swipeStream, numbered as on a keypad: 8 up, 2 down, 4 left and
/// 6 right. Nothing is pushed while enableInteraction is off.
/// </summary>
public class TouchManager : MonoBehaviour
{
	public Subject<int> swipeStream = new Subject<int>();
	public bool enableInteraction = true;

	/// <summary>
	/// A drag shorter than this share of the screen width is not a swipe.
	/// </summary>
	float threshold = 0.05f;
	Vector3 touchStart;

	void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			touchStart = Input.mousePosition;
		}
		if (!Input.GetMouseButtonUp(0) || !enableInteraction) { return; }

		Vector3 drag = Input.mousePosition - touchStart;
		if (Mathf.Abs(drag.x) < Screen.width * threshold && Mathf.Abs(drag.y) < Screen.width * threshold) { return; }
		if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y)) {
			swipeStream.OnNext(drag.x < 0 ? 4 : 6);
		} else {
			swipeStream.OnNext(drag.y > 0 ? 8 : 2);
		}
	}
}
