/*
 * Keeps a button non-interactable while any string lock id is held. Callers add and remove ids
 * independently, and each change recomputes interactable from the set, so the button turns back on
 * only after every id is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ButtonLocker : MonoBehaviour
{
	[SerializeField]private Button m_button;

	public Button button
	{
		get{ return m_button; }
		set{ m_button = value; }
	}

	/// <summary>
	/// Duplicate adds collapse into one entry: AddLock("a") twice, then RemoveLock("a") once,
	/// unlocks the button.
	/// </summary>
	private HashSet<string> lockers;

	private void Awake()
	{
		lockers = new HashSet<string>();
	}

	private void Start()
	{
		UpdateButtonInteractable();
	}

	private void UpdateButtonInteractable()
	{
		m_button.interactable = !isLocked;
	}

	public bool isLocked
	{
		get{ return (lockers.Count > 0) ? true : false; }
	}

	public void AddLock(string lockId)
	{
		if(!string.IsNullOrEmpty(lockId) && !lockers.Contains(lockId))
		{
			lockers.Add(lockId);
		}
		UpdateButtonInteractable();
	}

	public void RemoveLock(string lockId)
	{
		if(!string.IsNullOrEmpty(lockId) && lockers.Contains(lockId))
		{
			lockers.Remove(lockId);
		}
		UpdateButtonInteractable();
	}

	public bool HasLock(string lockId)
	{
		if(string.IsNullOrEmpty(lockId))
		{
			return false;
		}
		return lockers.Contains(lockId);
	}
}
