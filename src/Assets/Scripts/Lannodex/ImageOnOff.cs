using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	/// <summary>
	/// An image that is shown or hidden as a whole (the mission giver's thought bubble over a placemat NPC): on pops
	/// it in through its Animator, off hides it; it can be drawn on another sorting layer.
	/// </summary>
	public class ImageOnOff : MonoBehaviour
	{
		private const string ANIMATOR_ON_KEY = "PopOn";

		[SerializeField]
		private Image m_image;
		[SerializeField]
		private Animator m_animator;

		private bool m_isOn;

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				m_isOn = value;
				if (m_isOn)
				{
					gameObject.SetActive(true);
				}
				if (m_image)
				{
					m_image.enabled = m_isOn;
				}
				if (m_animator)
				{
					m_animator.SetBool(ANIMATOR_ON_KEY, m_isOn);
				}
				if (!m_isOn)
				{
					gameObject.SetActive(false);
				}
			}
		}

		public void SetSortingLayer(string layerName)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null)
			{
				canvas = gameObject.AddComponent<Canvas>();
			}
			canvas.overrideSorting = true;
			canvas.sortingLayerName = layerName;

			foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				r.sortingLayerName = layerName;
			}
		}
	}
}
