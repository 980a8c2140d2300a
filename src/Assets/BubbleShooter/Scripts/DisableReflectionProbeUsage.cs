/*
 * Turns reflection probe use off on renderers in the scene. Start first waits four end-of-frame
 * yields, so renderers created during those frames are included. It then changes every active
 * renderer it finds; renderers created later are not affected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class DisableReflectionProbeUsage : MonoBehaviour
    {
        private System.Collections.IEnumerator Start()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Renderer[] renderers = FindObjectsOfType<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            }
        }
    }
}
