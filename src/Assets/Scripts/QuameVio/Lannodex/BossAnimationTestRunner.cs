/*
 * Test harness: it asks the BossAnimationLoader on the same GameObject to load the boss, then
 * every 2 seconds calls a random one of six controller actions for as long as the coroutine runs.
 * Awake and Start both log when the loader is missing, and then no load is requested.
 */
using System.Collections;
using UnityEngine;

public class BossAnimationTestRunner : MonoBehaviour
{
    BossAnimationController bossAnim;
    BossAnimationLoader bossLoader;

    private void Awake()
    {
        bossLoader = GetComponent<BossAnimationLoader>();
        if(bossLoader == null)
        {
            Debug.LogError(Time.frameCount + " Awake cannot find bossLoader!");
        }
    }

    void Start()
    {
        if(bossLoader == null)
        {
            Debug.LogError(Time.frameCount + " Awake cannot find bossLoader!");
        }
        else
        {
            bossLoader.LoadGargamelAnimation(HandleAnimLoaded);
        }
    }

    /// <summary>
    /// A null result is logged and the random loop never starts.
    /// </summary>
    void HandleAnimLoaded(BossAnimationController obj)
    {
        bossAnim = obj;
        if(bossAnim == null)
        {
            Debug.LogError(Time.frameCount + " HandleAnimLoaded got a null animation.");
        }
        else
        {
            StartCoroutine(PlayRandomBossAnimationRoutine());
        }
    }

    /// <summary>
    /// Never exits by itself; it runs until Unity stops the coroutine, as when this object is
    /// disabled or destroyed.
    /// </summary>
    IEnumerator PlayRandomBossAnimationRoutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(2);
            PlayRandomBossAnimation();
        }
    }

    void PlayRandomBossAnimation()
    {
        if (bossAnim == null)
        {
            Debug.LogError(Time.frameCount + " HandleAnimLoaded got a null animation.");
        }
        else
        {
            // The integer Random.Range excludes its upper bound, so values 0 to 5 map one-to-one
            // onto the six cases.
            switch (Random.Range(0, 6))
            {
                case 0:
                    bossAnim.Cast();
                    break;
                case 1:
                    bossAnim.Die();
                    break;
                case 2:
                    bossAnim.GetHit();
                    break;
                case 3:
                    bossAnim.Intro();
                    break;
                case 4:
                    bossAnim.LowHealth();
                    break;
                case 5:
                    bossAnim.RaiseBubbles();
                    break;
            }
        }
    }
}
