/*
 * Drives a boss character's Animator and sound effects. Awake hides the mesh renderer and
 * deactivates the animator's GameObject; Intro plays the intro sound, reactivates the animator,
 * turns the renderer on at the end of that frame and queues the cast sound 2.6 seconds later. The
 * remaining methods set animator triggers or parameters and play clips through PlaySFX, which
 * plays nothing while the intro sound recorded in m_introSfxId is still playing.
 */
using System.Collections;
using UnityEngine;

public class BossAnimationController : MonoBehaviour
{
    [SerializeField] Animator m_bossAnimator;
    [SerializeField] SortingLayer m_sortingLayer;
    [SerializeField] MeshRenderer m_renderer;
    [SerializeField] AudioClip m_bossHitSFX;
    [SerializeField] AudioClip m_bossIntroSFX;
    [SerializeField] AudioClip m_bossCastSFX;
    [SerializeField] AudioClip m_bossRaiseBubblesSFX;
    /// <summary>
    /// Sound id of the intro clip; null before Intro runs or when PlaySFX did not play it, in which
    /// case nothing is suppressed.
    /// </summary>
    int? m_introSfxId;

    void Awake()
    {
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() is running. Setting renderer.enabled to false.");
        m_renderer.enabled = false;
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() set renderer.enabled to false. Going to deactivate the m_bossAnimator.gameObject");
        m_bossAnimator.gameObject.SetActive(false);
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() deactivated the m_bossAnimator.gameObject. Setting m_introSfxId to null");
        m_introSfxId = null;
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Awake() complete");
    }

    public void Intro()
    {
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() is running. Going to StartCoroutine(WaitThenPlaySound(2.6f))");
        // WaitThenPlaySound always plays the cast clip, so this queues the cast sound 2.6 seconds
        // after the intro starts.
        StartCoroutine(WaitThenPlaySound(2.6f));
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() started coroutine(WaitThenPlaySound(2.6f)). Now setting m_introSfxId");
        // A second Intro while the first intro sound is still playing gets null from PlaySFX,
        // which overwrites the stored id with null.
        m_introSfxId = PlaySFX(m_bossIntroSFX);
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() set m_introSfxId to " + m_introSfxId + ". Setting boss animator game object to true.");
        m_bossAnimator.gameObject.SetActive(true);
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() set boss animator game object to true. Going to start the show renderer coroutine");
        StartCoroutine(ShowRenderer());
        LogIt.Log(this, Time.frameCount + " BossAnimationController.Intro() is done");
    }

    /// <summary>
    /// Enables the renderer at the end of the frame in which Intro activated the animator's
    /// GameObject.
    /// </summary>
    IEnumerator ShowRenderer()
    {
        LogIt.Log(this, Time.frameCount + " BossAnimationController.ShowRenderer is running. Going to wait for end of frame.");
        yield return new WaitForEndOfFrame();
        LogIt.Log(this, Time.frameCount + " BossAnimationController.ShowRenderer waited for the end of frame. Going to enable the renderer now.");
        m_renderer.enabled = true;
        LogIt.Log(this, Time.frameCount + " BossAnimationController.ShowRenderer renderer is enabled. Coroutine complete");
    }

    internal void GetHit()
    {
        PlaySFX(m_bossHitSFX);
        m_bossAnimator.SetTrigger("GetHitState");
    }

    internal void Cast()
    {
        StartCoroutine(WaitThenPlaySound(1.1f));
        m_bossAnimator.SetTrigger("CastState");
    }

    /// <summary>
    /// Plays m_bossCastSFX after the delay in seconds, still subject to the intro-sound check in
    /// PlaySFX.
    /// </summary>
    IEnumerator WaitThenPlaySound(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySFX(m_bossCastSFX);
    }

    internal void Die()
    {
        m_bossAnimator.SetTrigger("DeathState");
        // Death also moves the sorting layer to "Default".
        m_sortingLayer.sortingLayerName = "Default";
    }

    internal void LowHealth()
    {
        // Switches the idle parameter to 1; nothing in this class sets it back.
        m_bossAnimator.SetInteger("WhichIdle", 1);
    }

    internal void RaiseBubbles()
    {
        PlaySFX(m_bossRaiseBubblesSFX);
        m_bossAnimator.SetTrigger("RaiseBubblesState");
    }

    /// <summary>
    /// Returns null when the clip is null, the intro sound is still playing or the AudioManager
    /// reports failure; otherwise returns the id it reports. Example: during the intro, GetHit
    /// plays no hit sound but still sets its trigger.
    /// </summary>
    int? PlaySFX(AudioClip sfx)
    {
        LogIt.Log(this, Time.frameCount + " PlaySFX is running.");
        int sfxId = 0;
        if (sfx != null)
        {
            if (m_introSfxId == null || !AudioManager.instance.IsSoundEffectPlaying((int)m_introSfxId))
            {
                if (AudioManager.instance.PlaySoundEffect(sfx, out sfxId))
                {
                    LogIt.Log(this, Time.frameCount + " Got the id of the boss sound effect playing.");
                    return sfxId;
                }
            }
        }
        LogIt.Log(this, Time.frameCount + " did not play sound effect. returning null.");
        return null;
    }
}
