using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes a coin button to its coin count.
/// </summary>
public class AdjustRectOfCoinButton : MonoBehaviour
{
	/// <summary>
	/// Room for the coin icon and the button's rounded ends.
	/// </summary>
	public float padding = 40f;

	public void AdjustCoinButtonRect()
	{
		RectTransform rect = GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(GetComponentInChildren<Text>().preferredWidth + padding, rect.sizeDelta.y);
	}
}
