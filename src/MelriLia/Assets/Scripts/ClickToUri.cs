/*
 * Opens the configured URI when the sibling Button is clicked. The listener is added on enable and
 * removed on disable, so it is attached only while the component is enabled.
 */
using QuameVio;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ClickToUri : MonoBehaviour
{
	[SerializeField]private string m_uriToOpen;
	private Button m_button;

	private void Awake()
	{
		m_button = GetComponent<Button>();		
	}

	private void OnEnable()
	{
		if(m_button != null)
		{
			m_button.onClick.AddListener(HandleButtonClick);
		}
	}

	private void OnDisable()
	{
		if(m_button != null)
		{
			m_button.onClick.RemoveListener(HandleButtonClick);
		}
	}

	private void HandleButtonClick()
	{
		// A null or empty URI makes the click do nothing.
		if(!string.IsNullOrEmpty(m_uriToOpen))
		{
			Application.OpenURL(m_uriToOpen);
		}
	}
}
