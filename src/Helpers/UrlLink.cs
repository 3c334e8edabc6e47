/*
 * OpenLink opens the stored url with the platform's default handler.
 */
using UnityEngine;

namespace Template.Helpers
{
public class UrlLink : MonoBehaviour
{
	public string url;

	public void OpenLink()
	{
		Application.OpenURL(url);
	}
}	
}
