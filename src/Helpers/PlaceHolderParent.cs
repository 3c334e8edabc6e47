/*
 * Keeps a list of placeholder children, creating them through an injected Zenject factory as
 * children of this transform and destroying them when they are removed or cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Template.Helpers {

public class PlaceHolderParent : MonoBehaviour {
	[Serializable]
	public class Settings {
		public bool forceUpdateCanvas;
	}

	public List<PlaceHolderChild> placeHolderChildren;

	private PlaceHolderChild.Factory placeHolderChildFactory;

	public Settings settings;

	[Inject]
	public void Construct(PlaceHolderChild.Factory placeHolderChildFactory) {
		this.placeHolderChildFactory = placeHolderChildFactory;
	}

	void Awake() {
		CheckReferences();
	}

	void Start() { }

	public void InitChildren() {
		// Rebuilds the list from the children; a null result becomes an empty list so that
		// AddChild can run.
		placeHolderChildren = Tools.ReturnChildListMonoBehaviour<PlaceHolderChild>(transform) ?? new List<PlaceHolderChild>();
	}

	public PlaceHolderChild CreateAndReturnChild() {
		PlaceHolderChild placeHolderChild = placeHolderChildFactory.Create();
		// Passing false keeps the child's local layout values rather than its world position.
		placeHolderChild.transform.SetParent(transform, false);
		placeHolderChild.placeHolderParent = this;
		AddChild(placeHolderChild);

		if (settings.forceUpdateCanvas) {
			// Forces the layout to rebuild now, so the new slot already has its size when the
			// caller positions it.
			Canvas.ForceUpdateCanvases();
		}

		return placeHolderChild;
	}

	public void AddChild(PlaceHolderChild child) {
		placeHolderChildren.Add(child);
	}

	public void RemoveChild(PlaceHolderChild child) {
		// Unlisted or null children are ignored, so a second removal of the same child does
		// nothing.
		if (placeHolderChildren.Contains(child) && child != null) {
			placeHolderChildren.Remove(child);
			child.Remove();
		}
	}

	public void ClearChildren() {
		if (placeHolderChildren != null) {
			foreach (PlaceHolderChild placeHolderChild in placeHolderChildren) {
				if (placeHolderChild != null) {
					placeHolderChild.Remove();
				}
			}

			// The existing list instance is emptied and kept; if there is none, a new one is made.
			placeHolderChildren.Clear();
		}
		else {
			placeHolderChildren = new List<PlaceHolderChild>();
		}
	}

	private void CheckReferences() { }
}

}
