/*
 * Plays a logo intro. After a start delay it shows the logo, can fade it in while scaling it,
 * fires events, can fade it out, waits, and then loads the scene named in the settings. All of
 * this runs as one coroutine started in Start, so the steps happen strictly in order, and
 * timeCounter and targetZoomScale are reused by the fade-in and the fade-out. The logo blocks
 * raycasts from when it appears until after the end delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenject;

namespace Template.Helpers
{
public class LogoScene : MonoBehaviour
{
	[System.Serializable]
	public class MainSettings
	{
		public float startDelay;
		public float endDelay;
		public string loadScene;
	}

	[System.Serializable]
	public class FadeSettings
	{
		public bool useFade;
		public float fadeDuration;
		public float fadeDelay;
		public bool useZoom;
		public float zoomSpeed;
		public float zoomMagnitude;
		public float zoomScaleThreshold;
	}

	public Image logo;
	public MainSettings mainSettings = new MainSettings();
	public FadeSettings fadeInSettings = new FadeSettings();
	public FadeSettings fadeOutSettings = new FadeSettings();
	public UnityEvent OnFadeInComplete;
	public UnityEvent OnFadeOutComplete;

	private float timeCounter;
	private Vector2 targetZoomScale;

	private void Start()
	{		
		StartCoroutine("LogoSeq");
	}		

	private IEnumerator LogoSeq()
	{
        yield return new WaitForSeconds(mainSettings.startDelay);

        logo.gameObject.SetActive(true);
		logo.raycastTarget = true;

		if(!fadeInSettings.useFade)
		{
			// Without a fade-in, a zero-duration fade makes the logo fully opaque at once.
			logo.CrossFadeAlphaFixed(1, 0, true);
		}

        if(fadeInSettings.useFade)
        {
			timeCounter = 0;
			logo.CrossFadeAlphaFixed(1, fadeInSettings.fadeDuration, true);

			if(fadeInSettings.useZoom)
			{
				// The target is relative to the current scale: a scale of 1 with magnitude 1.2
				// gives a target of 1.2.
				targetZoomScale = (Vector2)logo.transform.localScale * fadeInSettings.zoomMagnitude;
			}

			// The loop adds frame time until fadeDuration is reached; at 60 frames per second a
			// 1.5 second fade takes about 90 frames.
			while (gameObject.activeInHierarchy && timeCounter < fadeInSettings.fadeDuration)
            {
                timeCounter += Time.deltaTime;

                if (fadeInSettings.useZoom && (Vector2.Distance(logo.transform.localScale, targetZoomScale) > fadeInSettings.zoomScaleThreshold))
                {
					// Scale changes by at most zoomSpeed times frame time per frame, so with speed
					// 0.5 over a 1 second fade it changes by at most 0.5.
					logo.transform.localScale = Vector2.MoveTowards(logo.transform.localScale, targetZoomScale, fadeInSettings.zoomSpeed * Time.deltaTime);
                }

                yield return null;
			}
            
            // OnFadeInComplete fires only when a fade-in is used, while OnFadeOutComplete below
            // always fires, with or without a fade-out.
            OnFadeInComplete.Invoke();

			yield return new WaitForSeconds(fadeInSettings.fadeDelay);
        }

        if(fadeOutSettings.useFade)
        {
			timeCounter = 0;
			logo.CrossFadeAlphaFixed(0, fadeOutSettings.fadeDuration, true);
				
			if(fadeOutSettings.useZoom)
			{
				targetZoomScale = (Vector2)logo.transform.localScale * fadeOutSettings.zoomMagnitude;
			}

			while (gameObject.activeInHierarchy && timeCounter < fadeOutSettings.fadeDuration)
            {
                timeCounter += Time.deltaTime;

                if (fadeOutSettings.useZoom && (Vector2.Distance(logo.transform.localScale, targetZoomScale) > fadeOutSettings.zoomScaleThreshold))
                {
					logo.transform.localScale = Vector2.MoveTowards(logo.transform.localScale, targetZoomScale, fadeOutSettings.zoomSpeed * Time.deltaTime);
                }

                yield return null;
			}
            
			yield return new WaitForSeconds(fadeOutSettings.fadeDelay);
        }

        OnFadeOutComplete.Invoke();

        yield return new WaitForSeconds(mainSettings.endDelay);

        logo.raycastTarget = false;

		// An empty scene name ends the intro here, leaving the logo as it is.
		if(!mainSettings.loadScene.IsNullOrEmpty())
		{
			LoadNextScene();
		}
	}

	private void LoadNextScene()
	{
		// The build check turns a scene name that is not in the build into a logged warning
		// instead of a failed load.
		if(Application.CanStreamedLevelBeLoaded(mainSettings.loadScene))
		{
			SceneManager.LoadScene(mainSettings.loadScene);	
		}
		else
		{
			Debug.LogWarning(mainSettings.loadScene + " scene not exists in build settings");
		}
	}
}
}
