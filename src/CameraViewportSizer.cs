/*
 * Narrows the camera's viewport to a horizontally centered band whose width shrinks as the aspect
 * ratio grows. Start launches a coroutine that waits one frame, resets the camera aspect, waits
 * another frame, and only then reads the aspect and resizes the rect.
 */
using System.Collections;
using UnityEngine;

public class CameraViewportSizer : MonoBehaviour
{
	[SerializeField] private Camera m_camera;

	void Start()
	{
		StartCoroutine( AdjustRoutine() );
	}

	private IEnumerator AdjustRoutine()
	{
		yield return null;	//wait a frame before adjusting

        // Force camera to recalculate its aspect so the viewport is calculated correctly.
        m_camera.ResetAspect();
        yield return null;
        AdjustCameraViewportWidth();
	}

	private void AdjustCameraViewportWidth()
	{
		if( m_camera == null)
		{
			LogIt.Error( "CameraViewportSizer", "null camera" );
			return;
		}
		float targetAspectRatio = m_camera.aspect;
		float aspect=( (float)Screen.width / (float)Screen.height );
		if( Mathf.Abs( targetAspectRatio - aspect ) > 0.0001f )
		{
			LogIt.Warn( "CameraViewportSizer", "Camera aspect is not as expected! camera: "+targetAspectRatio+", screen: "+aspect );
		}

		// Width is a fixed constant divided by the aspect, and clamping keeps it in viewport
		// units, so a narrow aspect gives full width.
		float width = 0.5733333f / targetAspectRatio;
		width = Mathf.Clamp( width, 0, 1 );
		Rect targetRect = m_camera.rect;
		targetRect.width = width;
		// Centres the band; for example, a width of 0.4 gives x = 0.3.
		targetRect.x = (1 - width) / 2;
		m_camera.rect = targetRect;
	}
}
