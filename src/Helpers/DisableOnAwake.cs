/*
 * On Awake the object stays active only when the macOSX flag is set; otherwise it is deactivated.
 */
using UnityEngine;

namespace Template.Helpers
{
	public class DisableOnAwake : MonoBehaviour
	{
		public bool unityEditor;
		public bool windows;
		public bool android;
		public bool macOSX;
		public bool webGL;

		private void Awake ()
		{
			gameObject.SetActive(macOSX);
		}

	}
}
