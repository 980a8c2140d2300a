/*
 * UI element for one player's stack of houses. Setting playerName, count or collectionValue stores
 * the value and pushes it straight to the name text, the count text or the animator's "Blend"
 * float.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HouseStack : MonoBehaviour
{

    [SerializeField]
    private Text m_nameText;
    [SerializeField]
    private Text m_countText;
    [SerializeField]
    private GridLayoutGroup m_houseGrid;
    [SerializeField]
    private GameObject[] m_housePrefabs;
    [SerializeField]
    private Animator m_animator;

    public string facebookId;

    /// <summary>
    /// The animator must be assigned before this is set. The value goes to "Blend" unchanged, with
    /// no clamping.
    /// </summary>
    public float collectionValue
    {
        get { return m_collectionValue; }
        set
        {
            m_collectionValue = value;
            m_animator.SetFloat("Blend", m_collectionValue);
        }
    }

    public int count
    {
        get { return m_count; }
        set
        {
            m_count = value;
            m_countText.text = m_count.ToString();
        }
    }

    public string playerName
    {
        get { return m_playerName; }
        set
        {
            m_playerName = value;
            m_nameText.text = m_playerName;
        }
    }

    private float m_collectionValue;
    private int m_count;

    private string m_playerName;
    private Stack<GameObject> m_instantiatedHouses;
}
