/*
 * Receives drops on a UI target and, when the zone is active and allows drops, passes the dragged
 * DragHandler to its DropZoneManager together with whether items placed here may be dragged again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Template.Helpers {

public class DropZone : MonoBehaviour, IDropHandler {

	[Serializable]
	public class Settings {
		public bool debugOn;
		public bool canDrop;
		public bool canDrag;

		public Settings() {}

		public Settings(bool canDrop, bool canDrag, bool debugOn) {
			this.canDrop = canDrop;
			this.canDrag = canDrag;
			this.debugOn = debugOn;
		}
	}

	public Settings settings = new Settings();

	public DropZoneManager dropZoneManager;

	public int      id;
	public ZoneType zoneType;
	public bool     active;

	public DragHandler childDragHandler;

	/// <summary>
	/// Init leaves active unchanged, so OnDrop ignores the zone until that flag is set elsewhere.
	/// </summary>
	public void Init(DropZoneManager dropZoneManager, int id, ZoneType zoneType, Settings settings) {
		this.dropZoneManager = dropZoneManager;
		this.id              = id;
		this.zoneType        = zoneType;
		this.settings        = settings;
	}

	public void OnDrop(PointerEventData eventData) {
		if (settings.debugOn) {
			Debug.Log("Drop on: " + gameObject.name);
		}

		if (!active || !settings.canDrop) {
			return;
		}

		// The handler may sit on the dragged object itself or on any child of it.
		var dragHandler = eventData.pointerDrag.GetComponentInChildren<DragHandler>();
		if (dropZoneManager != null && dragHandler != null && dragHandler.active) {
			if (settings.debugOn) {
				Debug.Log(dragHandler.gameObject.name + " dropped on " + gameObject.name);
			}

			dropZoneManager.ItemDroppedInZone(dragHandler, this, settings.canDrag);
		}
	}
}

}
