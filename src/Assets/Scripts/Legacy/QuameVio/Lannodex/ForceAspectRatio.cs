using UnityEngine;

namespace QuameVio.ExampleProject
{
	/// <summary>
	/// Letterboxes (or pillarboxes) the camera on this object so that what it shows keeps the target aspect
	/// (width / height), whatever the screen's.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class ForceAspectRatio : MonoBehaviour
	{
		public float targetaspect = 0.5625f;

		private void Start()
		{
			Apply();
		}

		private void Apply()
		{
			Camera cam = GetComponent<Camera>();
			float windowAspect = (float)Screen.width / Screen.height;
			float scaleHeight = windowAspect / targetaspect;

			if (scaleHeight < 1f)
			{
				cam.rect = new Rect(0f, (1f - scaleHeight) / 2f, 1f, scaleHeight);
			}
			else
			{
				float scaleWidth = 1f / scaleHeight;
				cam.rect = new Rect((1f - scaleWidth) / 2f, 0f, scaleWidth, 1f);
			}
		}
	}
}
