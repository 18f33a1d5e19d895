using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves the main camera between its usual place and the view for the result.
/// </summary>
public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Off while a panel covers the screen.
	/// </summary>
	public bool isCameraMode = true;
	/// <summary>
	/// Where the result view lies from the usual place.
	/// </summary>
	public Vector3 resultOffset = new Vector3(0, -2, 6);
	Vector3 homePosition;

	void Start()
	{
		homePosition = transform.position;
	}

	public void ResultMode(bool isResult)
	{
		transform.DOMove(isResult ? homePosition + resultOffset : homePosition, 0.5f).SetEase(Ease.InOutCubic);
	}
}
