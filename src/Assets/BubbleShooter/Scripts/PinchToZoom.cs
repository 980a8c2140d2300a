/*
 * Scales a RectTransform with a two-finger pinch, easing its scale toward a target each frame.
 * Update turns the change in distance between the first two touches into a multiplicative change
 * of m_targetScale. Unless a zoom is being forced, it clamps the target to the min/max range, then
 * lerps the transform toward it and keeps the scroll view's normalized position within 0 to 1.
 * Zooming fires true when a pinch starts and false once every finger has lifted. ForceZoom sets a
 * target that skips clamping until UnforceZoom is called or the gameplay transition begins, which
 * also halves the target.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class PinchToZoom : MonoBehaviour
	{
		[SerializeField]
		public float m_minScale = 1f;

		[SerializeField]
		public float m_maxScale = 3f;

		[SerializeField]
		public float m_scaleSpeedFactor = 3f;

		[SerializeField]
		private RectTransform m_transformToScale;

		[SerializeField]
		[Obsolete("Announce using the Zooming event instead and the Placemat Presenter should take care of the InputModule")]
		public StandaloneInputModule m_inputToDisable;

		[SerializeField]
		[Obsolete("Announce using the Zooming event instead and the Placemat Presenter should take care of the ScrollRect")]
		public ScrollRect m_scrollRectToDisable;

		[SerializeField]
		private QuameVio.BubbleShooter.PopupService m_popupService;

		[SerializeField]
		private CollectionHudManager m_collectionHudManager;

		/// <summary>
		/// The scale the transform eases toward. While forcing it may exceed m_maxScale, but the
		/// end of each Update still raises it to at least m_minScale.
		/// </summary>
		[SerializeField]
		private float m_targetScale;

		private bool m_forcingZoom;

		/// <summary>
		/// Null when no pinch is in progress. The first pinch frame only records this baseline, so
		/// the scale does not jump when fingers land.
		/// </summary>
		private float? m_distanceLastFrame;

		/// <summary>
		/// True between sending Zooming(true) and the matching Zooming(false).
		/// </summary>
		private bool PinchToZoomActive;

		public event Action<bool> Zooming;

		public float minScale
		{
			get
			{
				return m_minScale;
			}
			set
			{
				m_minScale = value;
			}
		}

		public float maxScale
		{
			get
			{
				return m_maxScale;
			}
			set
			{
				m_maxScale = value;
			}
		}

		public float targetScale
		{
			get
			{
				return m_targetScale;
			}
			set
			{
				m_targetScale = value;
			}
		}

		private void OnEnable()
		{
			m_collectionHudManager.GoingToGameplayStarted += HandleGoingToGameplayStarted;
		}

		private void OnDisable()
		{
			if (m_collectionHudManager != null)
			{
				m_collectionHudManager.GoingToGameplayStarted -= HandleGoingToGameplayStarted;
			}
		}

		internal void ForceZoom(float forcedScale)
		{
			m_forcingZoom = true;
			m_targetScale = forcedScale;
		}

		public void UnforceZoom()
		{
			m_forcingZoom = false;
		}

		private void HandleGoingToGameplayStarted()
		{
			m_forcingZoom = false;
			// Halves the target but never goes below the minimum: with min 1, a target of 3
			// becomes 1.5 and a target of 1.2 becomes 1.
			m_targetScale = Mathf.Max(0.5f * m_targetScale, m_minScale);
		}

		private void Update()
		{
			// Pinches are ignored while any popup is open.
			if (Input.touchCount >= 2 && m_popupService.activePopup == null)
			{
				if (!PinchToZoomActive)
				{
					PinchToZoomActive = true;
					if (this.Zooming != null)
					{
						this.Zooming(true);
					}
				}
				if (!m_distanceLastFrame.HasValue)
				{
					m_distanceLastFrame = GetDistanceBetweenTouches();
				}
				else
				{
					float? distanceBetweenTouches = GetDistanceBetweenTouches();
					if (!distanceBetweenTouches.HasValue)
					{
						LogIt.Error("PinchToZoom", "null newDistance");
						return;
					}
					float distanceChange = distanceBetweenTouches.Value - m_distanceLastFrame.Value;
					// Normalizes by the mean of screen width and height. On 1080x1920 the mean is
					// 1500, so fingers spreading 150 px give 0.1 and the target grows by 10%.
					float scaleChange = distanceChange / ((Screen.width + Screen.height) / 2);
					m_targetScale *= 1f + scaleChange;
					Debug.Log(Time.frameCount + " Multiplied localScale by " + (1f + scaleChange) + ". It is now " + m_transformToScale.localScale);
					m_distanceLastFrame = distanceBetweenTouches;
				}
			}
			else
			{
				m_distanceLastFrame = null;
				// Going from two touches to one stops distance tracking, but Zooming(false) waits
				// until no touches remain.
				if (Input.touchCount <= 0 && PinchToZoomActive)
				{
					PinchToZoomActive = false;
					if (this.Zooming != null)
					{
						this.Zooming(false);
					}
				}
			}
			// With an inverted range the target is pinned to the midpoint, for example min 3 and
			// max 1 give 2.
			if (m_minScale > m_maxScale)
			{
				if (!m_forcingZoom)
				{
					LogIt.Error("PinchToZoom", "m_minScale should always be less than m_maxScale");
					m_targetScale = 0.5f * (m_minScale + m_maxScale);
				}
			}
			else if (!m_forcingZoom)
			{
				m_targetScale = Mathf.Clamp(m_targetScale, m_minScale, m_maxScale);
			}
			// Moves m_scaleSpeedFactor * deltaTime of the remaining way each frame, so speed 3 at
			// 60 fps covers 5%. Only the x component is read, which treats the scale as uniform.
			float newScale = Mathf.Lerp(m_transformToScale.localScale.x, m_targetScale, m_scaleSpeedFactor * Time.deltaTime);
			if (newScale * Vector3.one != m_transformToScale.localScale)
			{
				m_transformToScale.localScale = newScale * Vector3.one;
				m_scrollRectToDisable.velocity = new Vector2(1E-05f, 1E-06f);
				// Refreshes canvas layout so the normalized positions read next reflect the new
				// content size before they are clamped.
				Canvas.ForceUpdateCanvases();
				m_scrollRectToDisable.horizontalNormalizedPosition = Mathf.Clamp(m_scrollRectToDisable.horizontalNormalizedPosition, 0f, 1f);
				m_scrollRectToDisable.verticalNormalizedPosition = Mathf.Clamp(m_scrollRectToDisable.verticalNormalizedPosition, 0f, 1f);
			}
			// Runs even while forcing, so a forced target can stay above the maximum but never
			// below the minimum; the result takes effect next frame.
			m_targetScale = Mathf.Max(m_targetScale, m_minScale);
		}

		/// <summary>
		/// Returns null when fewer than two touches exist. Only touches 0 and 1 count, even when
		/// more fingers are down.
		/// </summary>
		private float? GetDistanceBetweenTouches()
		{
			if (Input.touchCount < 2)
			{
				LogIt.Error("PinchToZoom", "Can only get distance between two touches.");
				return null;
			}
			Touch touch = Input.GetTouch(0);
			Touch touch2 = Input.GetTouch(1);
			float magnitude = (touch.position - touch2.position).magnitude;
			return magnitude;
		}
	}
}
