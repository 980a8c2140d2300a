/*
 * Arrow art helper for the three way blast bubble. The arrow is shown only when the active scene's
 * name matches m_editorScene, and the two rotate methods set its local rotation for each turning
 * direction.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ThreeWayBlastEditorScript : MonoBehaviour
{
    [SerializeField] private GameObject m_arrow = null;
    [SerializeField] private string m_editorScene = "LannodexLevelEditor";

    void Start()
    {
        if( SceneManager.GetActiveScene().name == m_editorScene )
        {   
            m_arrow.SetActive(true);
        }
    }

    void Update()
    {

    }

	public void RotateArrowLeft()
	{
		Quaternion q = m_arrow.transform.localRotation;
		q.z = 180f;
		m_arrow.transform.localRotation = q;
	}

	public void RotateArrowRight()
	{
		m_arrow.transform.localRotation = Quaternion.identity;
	}
}
