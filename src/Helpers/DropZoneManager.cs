/*
 * Coordinates drag and drop between a set of source zones and a set of target zones. Zones are
 * gathered under sourceParent and targetParent, numbered in order and given settings; each
 * DropZone forwards an accepted drop to ItemDroppedInZone. That method always reports the drop to
 * reporter under the configured message name, and with autoControl on it also moves the item,
 * swapping out any item already in the zone, or sends it back. ShowMessage shows at most one timed
 * message object at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Template.Helpers {

/// <summary>
/// Payload sent with the drop message, pairing the dropped item with the zone it landed on.
/// </summary>
public class DropSet {
	public DragHandler dragHandler;
	public DropZone    dropZone;

	public DropSet() { }

	public DropSet(DragHandler dragHandler, DropZone dropZone) {
		this.dragHandler = dragHandler;
		this.dropZone    = dropZone;
	}
}

public class DropZoneManager : MonoBehaviour {
	[Serializable]
	public class Settings {
		public bool debugOn;
		public bool autoControl;
		public bool dropOnSameZoneTypeOnly;
		public bool hideDrops;

		public float destroyMessageTime;

		//event names
		public string itemDroppedInZoneMethod;
	}

	public Settings settings = new Settings();

	public GameObject reporter;

	public Transform rootTransform;

	public Transform sourceParent;
	public Transform targetParent;

	public Transform   messageParent;
	public GameObject  messagePrefab;
	private   bool message;

	public List<DropZone> sourceZones = new List<DropZone>();
	public List<DropZone> targetZones = new List<DropZone>();

	void Awake() {
		CheckReferences();
	}

	public void SetParents(Transform sourceParent, Transform targetParent) {
		this.sourceParent = sourceParent;
		this.targetParent = targetParent;
	}

	/// <summary>
	/// Source zones always allow dragging and target zones always allow dropping; newZones chooses
	/// between adding a DropZone to each direct child and reusing components found anywhere below
	/// the parent.
	/// </summary>
	public void SetupSourceZones(ZoneType zoneType, bool canDrop, bool newZones = false) {
		if (newZones) {
			SetupNewZones(sourceParent, zoneType, true, canDrop, sourceZones);
		}
		else {
			SetupZones(sourceParent, zoneType, true, canDrop, sourceZones);
		}
	}

	public void SetupTargetZones(ZoneType zoneType, bool canDrag, bool newZones = false) {
		if (newZones) {
			SetupNewZones(targetParent, zoneType, canDrag, true, targetZones);
		}
		else {
			SetupZones(targetParent, zoneType, canDrag, true, targetZones);
		}
	}

	/// <summary>
	/// Only direct children count; ids follow child order from 0, and the list is cleared first so
	/// a repeated call replaces it.
	/// </summary>
	private void SetupNewZones(Transform zoneParent, ZoneType zoneType, bool canDrag, bool canDrop,
	                       List<DropZone> zoneList) {
		var zoneId = 0;
		zoneList.Clear();
		for (int i = 0; i < zoneParent.childCount; i++) {
			var dropZone = zoneParent.GetChild(i).GetComponent<DropZone>();
			if (dropZone == null) {
				dropZone = zoneParent.GetChild(i).gameObject.AddComponent<DropZone>();
			}

			dropZone.Init(this, zoneId++, zoneType, new DropZone.Settings(canDrop, canDrag, settings.debugOn));
			zoneList.Add(dropZone);
		}
	}

	private void SetupZones(Transform zoneParent, ZoneType zoneType, bool canDrag, bool canDrop,
	                        List<DropZone> zoneList) {
		int zoneId = 0;
		zoneList.Clear();
		// Also picks up a DropZone on the parent itself and on nested objects, skipping inactive
		// ones, so ids follow hierarchy order.
		zoneList.AddRange(zoneParent.GetComponentsInChildren<DropZone>());
		for (int i = 0; i < zoneList.Count; i++) {
			zoneList[i].Init(this, zoneId++, zoneType, new DropZone.Settings(canDrop, canDrag, settings.debugOn));
		}
	}

	public void ItemDroppedInZone(DragHandler dragHandler, DropZone dropZone, bool canDrag) {
		if (settings.debugOn) {
			Debug.Log(dragHandler.gameObject.name + " Dropped on: " + dropZone.gameObject.name);
		}

		if (reporter != null) {
			// Sent before the autoControl check, so the reporter hears of every drop even when
			// this manager moves nothing.
			reporter.SendMessage(settings.itemDroppedInZoneMethod, new DropSet(dragHandler, dropZone));
		}

		if (!settings.autoControl) {
			return;
		}

		if ((settings.dropOnSameZoneTypeOnly && HasTheSameZoneType(dragHandler, dropZone)) ||
		    (!settings.dropOnSameZoneTypeOnly)) {
			// An occupied zone swaps: its current item moves to the dragged item's old zone;
			// otherwise the old zone is simply marked empty.
			if (dropZone.childDragHandler && dragHandler != dropZone.childDragHandler) {
				dropZone.childDragHandler.SetParentZone(dragHandler.parentZone, settings.hideDrops);
			}
			else {
				dragHandler.parentZone.childDragHandler = null;
			}

			dragHandler.SetParentZone(dropZone, settings.hideDrops);
			// A disabled DragHandler gets no drag callbacks, so an item dropped into a zone with
			// canDrag false stays where it is.
			dragHandler.enabled = canDrag;
			CheckCompletion();
		}
		else {
			dragHandler.ReturnToStartParent();
		}
	}

	public bool HasTheSameZoneType(DragHandler dragHandler, DropZone dropZone) {
		return dragHandler.zoneType == dropZone.zoneType;
	}

	public void CheckCompletion() {
		foreach (var sourceZone in sourceZones) { }
	}

	public void ShowMessage(bool enable) {
		// The flag allows one message at a time; calls made while one is shown are ignored until
		// the coroutine clears it.
		if (!message) {
			message = true;
			GameObject messgeGO = Instantiate(messagePrefab, messageParent.transform);
			StartCoroutine(DestroyMessageSeq(messgeGO, settings.destroyMessageTime));
		}
	}

	IEnumerator DestroyMessageSeq(GameObject go, float destroyMessageTime) {
		yield return new WaitForSeconds(destroyMessageTime);
		Destroy(go);
		message = false;
	}

	/// <summary>
	/// Runs in Awake, so zone lists filled in the inspector are kept and empty ones are built from
	/// the parents' children.
	/// </summary>
	private void CheckReferences() {
		if (rootTransform == null) {
			rootTransform = transform;
		}

		if (!sourceZones.Any()) {
			sourceZones = Tools.ChildListMonoBehaviour<DropZone>(sourceParent);
		}

		if (!targetZones.Any()) {
			targetZones = Tools.ChildListMonoBehaviour<DropZone>(targetParent);
		}
	}
}

}
