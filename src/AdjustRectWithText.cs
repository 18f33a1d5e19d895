using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes a text's rect to the text, so that what sits beside it follows.
/// </summary>
public class AdjustRectWithText : MonoBehaviour
{
	/// <summary>
	/// The width always follows the text; the height too when isFitHeight is set.
	/// </summary>
	public void CheckBound(bool isFitHeight)
	{
		Text text = GetComponent<Text>();
		RectTransform rect = GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(text.preferredWidth, isFitHeight ? text.preferredHeight : rect.sizeDelta.y);
	}
}
