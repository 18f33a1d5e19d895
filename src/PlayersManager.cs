using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent of the player and its members; the members follow each of the player's moves.
/// </summary>
public class PlayersManager : MonoBehaviour
{
	// Codes as from PlayerController: 2 kick, 8 snare, 4 and 6 the hi-hat's side steps.
	Dictionary<int, int> memberActions = new Dictionary<int, int> {
		{ 2, Animator.StringToHash("Down") },
		{ 8, Animator.StringToHash("JumpFrontFlip") },
		{ 4, Animator.StringToHash("JumpSideStepRight") },
		{ 6, Animator.StringToHash("JumpSideStepLeft") },
	};

	public void PlayMemberAction(int code)
	{
		foreach (Transform child in transform) {
			if (child.GetComponent<PlayerController>() == null && child.GetComponent<Animator>() != null) {
				child.GetComponent<Animator>().SetTrigger(memberActions[code]);
			}
		}
	}
}
