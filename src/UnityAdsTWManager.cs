using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The rewarded videos (Unity Ads): shows one and tells the caller how it ended; only Finished
/// means it was watched to the end.
/// </summary>
public class UnityAdsTWManager : MonoBehaviour
{
	public static UnityAdsTWManager instance;

	// The ads placement of the rewarded videos.
	public string rewardedPlacement = "rewardedVideo";

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// Where ads are not supported, the video fails at once.
	/// </summary>
	public void showVideo(Action<ShowResult> result)
	{
		if (!Advertisement.isSupported) {
			result(ShowResult.Failed);
			return;
		}
		Advertisement.Show(rewardedPlacement, new ShowOptions { resultCallback = result });
	}
}
