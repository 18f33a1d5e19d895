/*
 * Singleton component that sends the player to the app's store page when a review is requested.
 */
using UnityEngine;

public class ReviewManager : SingletonMonoBehaviour<ReviewManager>
{
	//-----各OSのID-----
	[SerializeField] [Header("-----各OSのID-----")]
	private int _iosID = 0;
	[SerializeField] 
	private string _androidID = "com.alderen.parade";

	private bool _canReviewInApp;

	public bool CanReviewInApp
	{
		get
		{
			return _canReviewInApp;
		}
	}


	protected override void Init ()
	{
		base.Init();
	}
	public void RequestReview ()
	{
		// Opens the Android market page for the serialized package id.
		Application.OpenURL("market://details?id="+_androidID);
	}
}
