/*
 * Destroys every child of a chosen parent at one lifecycle step picked in the inspector, but only
 * when enable is set. Construct fills in the parent reference first, so leaving the parent empty
 * means this object's own children are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
public class ClearChildren : MonoBehaviour
{
	public bool enable;
	public Transform parentTransform;
	public FlowStep flowStep;
	public List<Transform> children = new List<Transform>();

	[Inject]
	public void Construct()
	{
		CheckReferences();

		if(flowStep == FlowStep.Construct)
		{
			SetState();	
		}		
	}

	private void SetState()
	{		
		if(enable)
		{
			Clear();
		}		
	}

	public void Clear()
	{
		// The list is rebuilt on every call, so children added after construction are included.
		// Unity's Destroy completes at the end of the frame, so the children still exist for the
		// rest of this frame.
		children = Tools.ChildList(parentTransform);

		foreach(var child in children)
		{
			if(child != null)
			{
				Destroy(child.gameObject);
			}
		}
	}

	private void Awake()
	{
		if(flowStep == FlowStep.Awake)
		{
			SetState();		
		}				
	}

	private void Start()
	{
		if(flowStep == FlowStep.Start)
		{
			SetState();		
		}				
	}

	private void OnEnable()
	{
		if(flowStep == FlowStep.OnEnable)
		{
			SetState();		
		}				
	}

	private void OnDisable()
	{
		if(flowStep == FlowStep.OnDisable)
		{
			SetState();		
		}				
	}

	private void OnDestroy()
	{
		if(flowStep == FlowStep.OnDestroy)
		{
			SetState();		
		}				
	}

	private void CheckReferences()
	{
        if(parentTransform == null)
        {
            parentTransform = transform;
        }
		children = Tools.ChildList(transform);
	}
}	
}
