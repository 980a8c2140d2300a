using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.ExampleProject
{
	/// <summary>
	/// A level's button on the world map: shows the level number, a lock while the level cannot be played and a
	/// mark once it was won; a tap on an unlocked button is announced to the map.
	/// </summary>
	public class MapLevelButton : MonoBehaviour, IMapLevelButton
	{
		public event Action<IMapLevelButton> Clicked;

		[SerializeField]
		private int m_levelIndex;
		[SerializeField]
		private Button m_button;
		[SerializeField]
		private Text m_levelText;
		[SerializeField]
		private GameObject m_lock;
		[SerializeField]
		private GameObject m_completedMark;

		private bool m_unlocked;
		private bool m_completed;

		public int levelIndex
		{
			get { return m_levelIndex; }
			set
			{
				m_levelIndex = value;
				UpdateView();
			}
		}

		public bool unlocked
		{
			get { return m_unlocked; }
			set
			{
				m_unlocked = value;
				UpdateView();
			}
		}

		public bool completed
		{
			get { return m_completed; }
			set
			{
				m_completed = value;
				UpdateView();
			}
		}

		private void OnEnable()
		{
			m_button.onClick.AddListener(HandleButtonClicked);
			UpdateView();
		}

		private void OnDisable()
		{
			if (m_button)
			{
				m_button.onClick.RemoveListener(HandleButtonClicked);
			}
		}

		private void HandleButtonClicked()
		{
			if (!m_unlocked)
			{
				LogIt.Log("Level " + (m_levelIndex + 1) + " is still locked.");
				return;
			}

			if (Clicked != null)
			{
				Clicked(this);
			}
		}

		private void UpdateView()
		{
			if (m_levelText)
			{
				m_levelText.text = (m_levelIndex + 1).ToString();
			}
			if (m_button)
			{
				m_button.interactable = m_unlocked;
			}
			if (m_lock)
			{
				m_lock.SetActive(!m_unlocked);
			}
			if (m_completedMark)
			{
				m_completedMark.SetActive(m_completed);
			}
		}
	}
}
