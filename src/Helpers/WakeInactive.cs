/*
 * Deactivates the object when Zenject calls Initialize, if wakeInactive is set.
 */
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
public class WakeInactive : MonoBehaviour, IInitializable
{
	public bool wakeInactive;
	
	[Inject]
	public void Initialize()
	{
		if(wakeInactive)
		{
			gameObject.SetActive(false);
		}
	}
}
}
