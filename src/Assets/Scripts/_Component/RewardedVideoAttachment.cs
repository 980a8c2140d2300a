using System;
using Sony;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-shot ad with an internal Watch button for an arbitrary reward.
/// </summary>
public class RewardedVideoAttachment : MonoBehaviour {
    [SerializeField]
    private Button btnWatch;
    
    [SerializeField]
    private Transform defaultParent;
    
    private string rewardForVideo;
    private Transform attachPoint;
    
    public Action onVideoWatched;

    [HideInInspector]
    public AdLocation placement;

    private bool didWatchVideo;

    private void Awake() {
        btnWatch.onClick.AddListener(OnWatchButtonClicked);
    }
    
    /// <summary>
    /// Attaches ad UI to some point in the scene.
    /// </summary>
    /// <param name="attachPoint"></param>
    /// <param name="rewardName"></param>
    public void Attach(Transform attachPoint, string rewardName) {
        this.transform.SetParent(attachPoint);
        this.transform.position = attachPoint.position;
        this.rewardForVideo = rewardName;
    }

    /// <summary>
    /// Detaches ad UI from the scene.
    /// </summary>
    public void Detach() {
        this.transform.SetParent(defaultParent);
        // When detached, the UI stays in the scene but is parked far off-screen.
        this.transform.position = new Vector3(-3000, 0, 0);
    }
    
    /// <summary>
    /// UI Event
    /// </summary>
    private void OnWatchButtonClicked() {
        // Placement must be set before use; NONE blocks the request.
        if (placement == AdLocation.NONE) {
            Debug.LogError("You have not set the AdLocation for this.");
            return;
        }
        
        // If no video is ready, the click does nothing.
        if (Advertising.IsVideoReadyAndAvailable(placement)) {
            Advertising.ShowRewardedVideo(placement, rewardForVideo, OnVideoWatched, OnVideoClosed);
        }
    }

    private void OnVideoWatched() {
        didWatchVideo = true;
    }

    /// <summary>
    /// Closing without completing the video grants nothing. The flag is cleared after every close,
    /// so each reward needs its own completed view.
    /// </summary>
    private void OnVideoClosed() {
        if (onVideoWatched != null && didWatchVideo) {
            onVideoWatched();
        }

        didWatchVideo = false;
    }
}
