/*
 * A pooled score label that shows a number in a child TextMesh, fires an animator trigger and a
 * sound, and raises AnimationEndEvent once the current animator state reaches its end. Awake
 * caches the child components, and Play starts the wait. Despawning drops all subscribers and
 * stops the wait, so a reused instance does not notify earlier listeners.
 */
using System;
using System.Collections;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class ScoreTextEffect : BasePoolable, IScoreTextEffect
    {
        [SerializeField]
        private string playParameter;
        [SerializeField]
        private AudioClip sfx;

        private Action<IScoreTextEffect> m_animationEndEvent;
        public event Action<IScoreTextEffect> AnimationEndEvent
        {
            // Subscribers are combined in a compare-exchange loop: if another thread replaced the
            // delegate between the read and the write, the loop retries with the newer value, so
            // no concurrent subscription is lost.
            add
            {
                Action<IScoreTextEffect> current = m_animationEndEvent;
                Action<IScoreTextEffect> priorState;

                do
                {
                    priorState = current;
                    current = System.Threading.Interlocked.CompareExchange(ref m_animationEndEvent, priorState + value, current);
                } while (current != priorState);
            }
            remove
            {
                Action<IScoreTextEffect> current = m_animationEndEvent;
                Action<IScoreTextEffect> priorState;

                do
                {
                    priorState = current;
                    current = System.Threading.Interlocked.CompareExchange(ref m_animationEndEvent, priorState - value, current);
                } while (current != priorState);
            }
        }

        private Animator animator;
        private TextMesh textMesh;

        private int m_score;
        public int score
        {
            get
            {
                return m_score;
            }
            set
            {
                m_score = value;
                if (textMesh)
                {
                    // Without a TextMesh, only the stored value changes.
                    textMesh.text = string.Empty + m_score;
                }
            }
        }

        public override void OnDespawn()
        {
            m_animationEndEvent = null;
            StopAllCoroutines();
        }

        private void Awake()
        {
            textMesh = GetComponentInChildren<TextMesh>();
            animator = GetComponentInChildren<Animator>();
        }

        public void Play()
        {
            StartCoroutine(WaitForAnimationEnd());
        }

        private IEnumerator WaitForAnimationEnd()
        {
            animator.SetTrigger(playParameter);
            AudioManager.instance.PlaySoundEffect(sfx);
            AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime reaches 1 at the end of one pass through the state; it is checked on
            // layer 0 once per frame.
            while (currentState.normalizedTime < 1)
            {
                yield return null;
                currentState = animator.GetCurrentAnimatorStateInfo(0);
            }
            if (m_animationEndEvent != null)
            {
                m_animationEndEvent(this);
            }
        }
    }
}
