/*
 * Loads the boss prefab from Resources asynchronously, instantiates it under this transform with
 * unit scale, zero local position and this object's layer, and passes the instance to a callback.
 * m_currentlyLoading turns away overlapping requests, and every failure passes null to the
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class BossAnimationLoader : MonoBehaviour
{
    /// <summary>
    /// Resources path, editable in the inspector, given to Resources.LoadAsync for the prefab.
    /// </summary>
    [SerializeField] string m_gargamelResourcesPath = "BossAnims/Gargamel";
    bool m_currentlyLoading;
    BossAnimationController m_bossAnimationController;

    /// <summary>
    /// Most recently instantiated controller; null until a load finishes.
    /// </summary>
    public BossAnimationController bossAnim { get { return m_bossAnimationController; } }

    public void LoadGargamelAnimation(Action<BossAnimationController> finishedCallback)
    {
        StartCoroutine(LoadGargamelAnimationRoutine(finishedCallback));
    }

    IEnumerator LoadGargamelAnimationRoutine(Action<BossAnimationController> finishedCallback)
    {
        // A request made while another is loading gets null at once; the running load carries on.
        if (m_currentlyLoading)
        {
            LogIt.Error("BossAnimationLoader", "LoadGargamelAnimationRoutine is already running");
            if (finishedCallback != null)
            {
                finishedCallback(null);
            }
            yield break;
        }

        m_currentlyLoading = true;
        ResourceRequest animLoadingRequest = Resources.LoadAsync<BossAnimationController>(m_gargamelResourcesPath);

        if (animLoadingRequest == null)
        {
            LogIt.Error("BossAnimationLoader", "Null animLoadingRequest");
            if (finishedCallback != null)
            {
                finishedCallback(null);
            }
            m_currentlyLoading = false;
            yield break;
        }

        // Suspends the coroutine until the asynchronous load completes.
        yield return animLoadingRequest;

        // The as-cast yields null when nothing was found at the path or the asset is not a
        // BossAnimationController.
        BossAnimationController prefabFromResources = animLoadingRequest.asset as BossAnimationController;
        if (prefabFromResources == null)
        {
            LogIt.Error("BossAnimationLoader", "Null prefabFromResources");
            if (finishedCallback != null)
            {
                finishedCallback(null);
            }
            m_currentlyLoading = false;
            yield break;
        }

        // Each successful load creates a new instance and replaces this reference; earlier
        // instances stay under this transform.
        m_bossAnimationController = (BossAnimationController)Instantiate(prefabFromResources, transform);
        m_bossAnimationController.transform.localScale = Vector3.one;
        m_bossAnimationController.transform.localPosition = Vector3.zero;

        m_bossAnimationController.gameObject.SetLayerForChildren(gameObject.layer);

        if (finishedCallback == null)
        {
            LogIt.Error(this, "null finishedCallback");
        }
        else
        {
            finishedCallback(m_bossAnimationController);
        }

        // The flag is still true while the callback runs, so a load requested from inside the
        // callback receives null.
        m_currentlyLoading = false;
        yield break;
    }
}
