/*
 * A visual reward slot tied to one bonus mission id by the inspector. It is shown or hidden by
 * enabling its Image. In the editor it makes sure the Image exists, creating a child one if none
 * is found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class BonusMissionReward : MonoBehaviour
	{
		[SerializeField] private string m_bonusMissionId;

		[SerializeField] private Image m_rewardImage;

		public string bonusMissionId
		{
			get { return m_bonusMissionId; }
		}

		/// <summary>
		/// Toggles only the Image component, not the GameObject, so the slot stays active and can
		/// still be found while hidden.
		/// </summary>
		public bool isOn
		{
			get { return m_rewardImage.enabled; }
			set { m_rewardImage.enabled = value; }
		}

		public Sprite rewardSprite
		{
			get
			{
				return m_rewardImage.sprite;
			}
		}

	    void OnValidate()
	    {
	        FindOrCreateRewardImage();
	    }

	    void Reset()
	    {
	        FindOrCreateRewardImage();
	    }

	    /// <summary>
	    /// Called from the editor callbacks OnValidate and Reset. GetComponentInChildren also
	    /// checks this object itself. If nothing is found, it adds a child named RewardImage at
	    /// zero local position and unit scale.
	    /// </summary>
	    void FindOrCreateRewardImage()
	    {
	        if (m_rewardImage == null)
	        {
	            m_rewardImage = GetComponentInChildren<Image>();
	            if (m_rewardImage == null)
	            {
	                GameObject go = new GameObject("RewardImage");
	                m_rewardImage = go.AddComponent<Image>();
	                m_rewardImage.transform.SetParent(transform);
	                m_rewardImage.transform.localPosition = Vector3.zero;
	                m_rewardImage.transform.localScale = Vector3.one;
	            }
	        }
	    }
	}
}
