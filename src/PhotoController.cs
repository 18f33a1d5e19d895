using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A photo card: the captured face and the member's name.
/// </summary>
public class PhotoController : MonoBehaviour
{
	public Image faceImage;
	public Text nameLocalized;
}
