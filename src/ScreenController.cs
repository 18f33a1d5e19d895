using System.Collections;
using UnityEngine;

/// <summary>
/// On the safe-area panel: shows the home screen UI and the battle UI.
/// </summary>
public class ScreenController : MonoBehaviour
{
	// ======================================
	// ATTACHABLE
	// ======================================
	public GameObject screenUI;
	public GameObject battleUI;
	// ======================================

	public void SetActiveBattleUI(bool isActive, float delay)
	{
		StartCoroutine(DelaySetActiveBattleUI(isActive, delay));
	}

	IEnumerator DelaySetActiveBattleUI(bool isActive, float delay)
	{
		yield return new WaitForSeconds(delay);
		battleUI.GetComponent<Canvas>().enabled = isActive;
	}

	public void ShowScreenUI()
	{
		screenUI.GetComponent<Canvas>().enabled = true;
	}
}
