using UnityEngine;

/// <summary>
/// Keeps a card no taller than the rect it is shown in.
/// </summary>
public class MaxHight : MonoBehaviour
{
	public void SetHeight(RectTransform parentRect)
	{
		RectTransform rect = GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, Mathf.Min(rect.sizeDelta.y, parentRect.rect.height));
	}
}
