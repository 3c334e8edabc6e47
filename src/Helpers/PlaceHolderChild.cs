/*
 * A placeholder that registers with a PlaceHolderParent and is removed through it; Remove on its
 * own only destroys the GameObject and leaves the parent's list untouched.
 */
using System;
using UnityEngine;
using Zenject;

namespace Template.Helpers {

public class PlaceHolderChild : MonoBehaviour {
	[Serializable]
	public class Settings {
		public Settings() {
		}
	}

	public PlaceHolderParent placeHolderParent;
	public Settings          settings;

	public void AddToParent(PlaceHolderParent placeHolderParent) {
		if (placeHolderParent != null) {
			this.placeHolderParent = placeHolderParent;
			placeHolderParent.AddChild(this);
		}
	}

	public void RemoveFromParent() {
		if (placeHolderParent != null) {
			placeHolderParent.RemoveChild(this);
		}
	}

	public void Remove() {
		Destroy(gameObject);
	}

	public class Factory : Factory<PlaceHolderChild> { }
}

}
