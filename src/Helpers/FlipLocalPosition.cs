/*
 * Mirrors the local position captured in Awake across the horizontal or vertical axis. With flip
 * off, or with another orientation, that captured position is restored. A start of (2, 3, 0)
 * becomes (-2, 3, 0) horizontally and (2, -3, 0) vertically, and repeated calls never compound.
 */
using UnityEngine;

namespace Template.Helpers
{
public class FlipLocalPosition : MonoBehaviour 
{
	public bool flip;
	public Orientation orientation;
	private Vector3 startingLocalPosition;

	private void Awake()
	{
		startingLocalPosition = transform.localPosition;
	}

	public void SetFlip2D(bool enable, Orientation orientation)
	{
		flip = enable;
		this.orientation = orientation;

		transform.localPosition = flip ? 
			(orientation == Orientation.horizontal ? new Vector3(-startingLocalPosition.x, startingLocalPosition.y, startingLocalPosition.z) : (orientation == Orientation.vertical ? new Vector3(startingLocalPosition.x, - startingLocalPosition.y, startingLocalPosition.z) : startingLocalPosition)) : startingLocalPosition;
	}
}
}
