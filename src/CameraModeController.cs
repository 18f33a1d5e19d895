using UnityEngine;
using UniRx;

/// <summary>
/// Camera mode: touched characters are pushed on touchUpStream; the share photo sits on its own
/// canvas.
/// </summary>
public class CameraModeController : MonoBehaviour
{
	public Subject<GameObject> touchUpStream = new Subject<GameObject>();
	public GameObject sharePhoto;

	public void HideSharePhoto()
	{
		sharePhoto.GetComponent<Canvas>().enabled = false;
	}
}
