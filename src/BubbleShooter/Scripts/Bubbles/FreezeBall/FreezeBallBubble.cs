/*
 * A freeze ball that players cannot pop directly; outside the level editor it spawns almost
 * invisible and appears through a cast animation. PlayCastAnimation moves the art from a fixed
 * viewport point down to the bubble's own cell while it grows to full size. It then pops the
 * bubble beneath and raises CastAnimationCompleted. When dropped, the bubble falls under physics,
 * flies back to that viewport point, hits the boss and plays its pop sequence. Its layer is 1 in
 * the editor and 0 in gameplay, and that layer is saved with its column and row.
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace QuameVio.Lannodex {
    public class FreezeBallBubble : BaseBubble {
        [SerializeField]
        private Vector2 viewportCastSource = new Vector2(0.5f, 0.85f);

        [SerializeField]
        private GameObject artPrefab;

        /// <summary>
        /// Effect object taken from the art on spawn; it is hidden there and switched on once the
        /// cast has run for 0.2 seconds.
        /// </summary>
        private GameObject m_effectParticle;

        /// <summary>
        /// Raised with this bubble once the cast has finished and the bubble underneath has been
        /// popped.
        /// </summary>
        public System.Action<IBubble> CastAnimationCompleted;

        public override bool isPoppable {
            get { return false; }
        }

        public override void OnSpawn() {
            SetArt(artPrefab, artPlacement);

            if (isLevelEditor) {
                artPlacement.localScale = Vector3.one;
            } else {
                // A tiny nonzero scale hides the art until CastRoutine grows it back; the level
                // editor keeps full size because no cast plays there.
                artPlacement.localScale = 0.00001f * Vector3.one;

                if (bubbleArt.GetComponent<FreezeBallArtPoolable>()) {
                    m_effectParticle = bubbleArt.GetComponent<FreezeBallArtPoolable>().FreezeBubbleEffect;
                    m_effectParticle.SetActive(false);
                }
            }

            base.OnSpawn();
        }

        internal void PlayCastAnimation(IBubble underneathBubble) {
            StartCoroutine(CastRoutine(underneathBubble));
        }

        IEnumerator CastRoutine(IBubble underneathBubble) {
            if (bubbleArt == null || bubbleArt.transform == null) {
                LogIt.Error(this, "null bubbleArt or bubbleArt.transform");
                yield break;
            }

            // The art's current position is its resting place on the board, saved before the art
            // is moved to the cast source.
            Vector3 targetPosition = bubbleArt.transform.position;

            Vector3 viewportPosition = viewportCastSource;
            if (Camera.main == null || Camera.main.transform == null) {
                LogIt.Error(this, "null Camera.main or transform");
                yield break;
            }

            // Viewport z must be the distance from the camera, so this puts the converted point in
            // the same depth plane as the art.
            viewportPosition.z = bubbleArt.transform.position.z - Camera.main.transform.position.z;
            bubbleArt.transform.position = Camera.main.ViewportToWorldPoint(viewportPosition);

            Vector3 startPosition = bubbleArt.transform.position;

            // Waits a random 0 to 1 second before moving, so separate freeze balls start at
            // different times.
            yield return new WaitForSeconds(Random.value);

            float elapsedTime = 0.0f;
            while (elapsedTime <= 1.0f) {
                // t rises from 0 toward 1 over one second with an ease-out curve and drives both
                // the move from the cast source to the cell and the art's scale.
                float t = Interpolate.EaseOutSine(0f, 1f, elapsedTime, 1f);
                Vector3 newPosition = Vector3.Lerp(startPosition, targetPosition, t);
                bubbleArt.transform.position = newPosition;
                if (artPlacement != null) {
                    artPlacement.localScale = t * Vector3.one;
                }

                elapsedTime += Time.deltaTime;

                if (m_effectParticle == null)
                    LogIt.Error(this, "null m_effectParticle");
                else if (elapsedTime > 0.2f && !m_effectParticle.activeSelf)
                    m_effectParticle.SetActive(true);

                yield return null;
            }

            // The loop exits once elapsedTime passes 1, and t may stop short of 1 on the last
            // frame, so the art is snapped to its exact cell and full scale here.
            bubbleArt.transform.position = targetPosition;
            artPlacement.localScale = Vector3.one;

            yield return null;

            // The bubble underneath is popped only after the art is in place, and listeners are
            // told after that.
            PopUnderneathBubble(underneathBubble);

            if (null != CastAnimationCompleted) CastAnimationCompleted(this);
        }

        void PopUnderneathBubble(IBubble underneathBubble) {
            if (underneathBubble == null) {
                LogIt.Error(this, "null underneathBubble");
                return;
            }

            underneathBubble.Pop();
        }

        public void SetToFrontLayerForLevelEditor() {
            // Layer 1 puts the freeze ball above the colored bubble that FreezeBallPaintable
            // requires on layer 0 of the same cell.
            layer = 1;
        }

        protected override IEnumerator DropSequenceRoutine() {
            // The random push is up to 100 units sideways and up to 50 up or down; both torque
            // bounds are 0, so the torque added below is 0.
            float minHorizontalForce = -100f;
            float maxHorizontalForce = 100f;
            float minVerticalForce = -50f;
            float maxVerticalForce = 50f;
            float minTorque = -00f;
            float maxTorque = 0f;
            bool popOnTimer = true;
            float popOnYPosition = -3.5f;
            float minDropDuration = 0.5f;
            float maxDropDuration = 1f;

            gameObject.layer = (int)LayerName.BubbleInPlay;

            // A Rigidbody2D is added only for the fall, with gravity scale 1, and is destroyed
            // again after the boss is hit.
            Rigidbody2D rigidbody2d = gameObject.AddComponent<Rigidbody2D>();
            rigidbody2d.isKinematic = false;
            rigidbody2d.gravityScale = 1f;
            rigidbody2d.AddForce(Vector2.right * Random.Range(minHorizontalForce, maxHorizontalForce) + Vector2.up * Random.Range(minVerticalForce, maxVerticalForce));

            float torqueForce = Random.Range(minTorque, maxTorque);
            rigidbody2d.AddTorque(torqueForce);

            if (popOnTimer) {
                float elapsedTime = 0f;
                // The bubble falls freely for a random 0.5 to 1 second before it tweens back up.
                float dropDuration = Random.Range(minDropDuration, maxDropDuration);
                while (elapsedTime < dropDuration) {
                    elapsedTime += Time.deltaTime;

                    yield return null;
                }
            } else {
                while (gameObject.transform.position.y > popOnYPosition) yield return null;
            }

            // Tween out
            yield return StartCoroutine(TweenToBossRoutine());

            var boss = FindObjectOfType<BossAnimationController>();
            boss.GetHit();

            Destroy(rigidbody2d);

            yield return StartCoroutine(PopAnimationSequence());

            DispatchDropEndEvent();
        }

        IEnumerator TweenToBossRoutine() {
            float elapsedTime = 0f;

            Vector3 viewportPosition = viewportCastSource;
            viewportPosition.z = bubbleArt.transform.position.z - Camera.main.transform.position.z;

            Vector3 target = Camera.main.ViewportToWorldPoint(viewportPosition);

            // Each frame lerps from the current position toward the target by an ease-in t that
            // reaches 1 over 0.75 seconds, so the move starts slow and speeds up; the position is
            // set exactly afterwards.
            while (elapsedTime <= 0.75f) {
                float t = Interpolate.EaseInExpo(0f, 1f, elapsedTime, 0.75f);
                elapsedTime += Time.deltaTime;

                transform.position = Vector3.Lerp(transform.position, target, t);

                yield return null;
            }

            transform.position = target;
        }

        bool isLevelEditor {
            // True for any active scene whose lowercased name contains "editor".
            get { return SceneManager.GetActiveScene().name.ToLower().Contains("editor"); }
        }

        /// <summary>
        /// Saves only col, row and layer, the same keys Load reads.
        /// </summary>
        public override Dictionary<string, object> GetSaveData() {
            var saveData = new Dictionary<string, object>();
            saveData.Add("col", col);
            saveData.Add("row", row);
            saveData.Add("layer", layer);

            return saveData;
        }


        internal void SetToBackLayerForGameplay() {
            // Layer 0 for gameplay; FreezeBallPaintable sets layer 1 while editing.
            layer = 0;
        }

        public override void Load(Dictionary<string, object> saveData) {
            // Convert.ToInt32 accepts any boxed numeric type, such as a long or double from
            // deserialized data.
            col = System.Convert.ToInt32(saveData["col"]);
            row = System.Convert.ToInt32(saveData["row"]);

            // Older data without "layer" keeps the bubble's current layer.
            if (saveData.ContainsKey("layer")) {
                layer = System.Convert.ToInt32(saveData["layer"]);
            }
        }
    }
}
