/*
 * Destroys its own game object at one lifecycle step picked in the inspector, after delay seconds,
 * when enable is set.
 */
using System.Collections;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
public class DestroyOn : MonoBehaviour
{
	public bool enable;
	public float delay;
	public FlowStep flowStep;

	[Inject]
	public void Construct()
	{
		if(flowStep == FlowStep.Construct)
		{
			DestroyGameObject();	
		}		
	}

	private void Awake()
	{
		if(flowStep == FlowStep.Awake)
		{
			DestroyGameObject();		
		}				
	}

	private void Start()
	{
		if(flowStep == FlowStep.Start)
		{
			DestroyGameObject();		
		}				
	}

	private void OnEnable()
	{
		if(flowStep == FlowStep.OnEnable)
		{
			DestroyGameObject();		
		}				
	}

	private void OnDisable()
	{
		if(flowStep == FlowStep.OnDisable)
		{
			DestroyGameObject();		
		}				
	}

	private void OnDestroy()
	{
		if(flowStep == FlowStep.OnDestroy)
		{
			DestroyGameObject();		
		}				
	}

	private void DestroyGameObject()
	{
		// Coroutines cannot start on an inactive object, so an inactive object is never scheduled
		// for destruction.
		if(gameObject.activeInHierarchy && enable)
		{
			StartCoroutine(DestroySeq());
		}
	}

	private IEnumerator DestroySeq()
	{
		// WaitForSeconds counts scaled time, so a time scale of zero holds back the destruction.
		yield return new WaitForSeconds(delay);
		Destroy(gameObject);
	}
}	
}
