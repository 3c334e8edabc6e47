/*
 * Makes a UI item draggable between drop zones. A drag lifts the item under rootTransform, can
 * leave a placeholder in its old slot, follows the pointer through a camera, and turns off its
 * raycasts so the zone under the pointer receives the drop. Zones and their manager move the item
 * with SetParentZone, while ReturnToStartParent snaps it back to startParent at its old sibling
 * index. Progress is reported by SendMessage to reporter, which defaults to the item's own
 * GameObject. The drag callbacks do nothing until active is true.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Template.Helpers {

public class DragHandler :MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	[Serializable]
	public class Settings {
		public bool           debugOn;
		public bool           preserveAspect;
		public bool           setNativeSize;
		public bool           useImageSizeModifier;
		public bool           autoReturnToStartParent;
		public bool           keepEmptySpaceWhileDragging;
		public bool           keepEmptySpaceAfterDropping;
		public GameObject emptyPrefab;
	}

	public Settings settings = new Settings();

	public Transform   startParent;
	public Transform   rootTransform;
	public Image       image;
	public CanvasGroup canvasGroup;
	public Camera      customCamera;

	public int      id;
	public ZoneType zoneType;
	public bool     active;

	public DropZone parentZone;

	public GameObject reporter;

	int siblingIndex;

	private PlaceHolderParent placeHolderParent;
	private PlaceHolderChild  emptyPlaceHolder;

	void Awake() {
		CheckReferences();
	}

	/// <summary>
	/// Runs after Awake, so a startParent or parentZone set in the inspector or by Init before
	/// Start is kept; the zone is looked up on the start parent only.
	/// </summary>
	void Start() {
		if (startParent == null) {
			startParent = transform.parent;
		}

		if (parentZone == null) {
			parentZone = startParent.GetComponent<DropZone>();
		}
	}

	public void Init(ZoneType zoneType, Transform rootTransform, bool debugOn) {
		this.zoneType      = zoneType;
		this.rootTransform = rootTransform;
		settings.debugOn   = debugOn;
	}

	public void Init(int id, Sprite sprite, ZoneType zoneType, Transform rootTransform, Camera customCamera) {
		image.sprite = sprite;

		if (settings.preserveAspect) {
			image.preserveAspect = true;
		}

		if (settings.setNativeSize) {
			image.SetNativeSize();
		}

		this.id            = id;
		this.zoneType      = zoneType;
		this.rootTransform = rootTransform;
		this.customCamera  = customCamera;
		// An item set up this way cannot be dragged until active is set true.
		active             = false;
	}

	public void SetImageSizeModifier(float imageSizeModifier) {
		if (settings.useImageSizeModifier) {
			image.gameObject.transform.localScale = Vector3.one * imageSizeModifier;
		}
	}

	public void UpdateImage(Sprite sprite) {
		Tools.UpdateImage(image, sprite);
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (!active) {
			return;
		}

		if (settings.debugOn) {
			Debug.Log(gameObject.name + " BeginDrag");
		}

		// Saved before reparenting so the item can return to the same slot in its old parent.
		siblingIndex = transform.GetSiblingIndex();

		if (settings.keepEmptySpaceWhileDragging) {
			placeHolderParent = startParent.GetComponentInChildren<PlaceHolderParent>();
			if (placeHolderParent != null) {
				emptyPlaceHolder = placeHolderParent.CreateAndReturnChild();
				emptyPlaceHolder.transform.SetSiblingIndex(siblingIndex);

				if (reporter != null) {
					reporter.SendMessage("DragHandlerSetPlaceHolder", emptyPlaceHolder);
				}
			}
		}

		// With its raycasts off, the pointer passes through the dragged item to the drop zone
		// beneath it.
		transform.SetParent(rootTransform);
		image.raycastTarget      = false;
		canvasGroup.blocksRaycasts = false;
	}

	public void OnDrag(PointerEventData eventData) {
		if (!active) {
			return;
		}

		Vector3 position = eventData.position;
		// Depth is the negated camera z: a camera at z = -10 gives 10, which for a camera looking
		// along +z puts the item on the z = 0 plane.
		position.z              = (customCamera != null ? customCamera.transform.position.z : Camera.main.transform.position.z) * -1;
		transform.position = customCamera != null ? customCamera.ScreenToWorldPoint(position) : Camera.main.ScreenToWorldPoint(position);
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (settings.debugOn) {
			Debug.Log(gameObject.name + " EndDrag");
		}

		if (!active) {
			return;
		}

		if (reporter != null) {
			reporter.SendMessage("DragHandlerOnEndDrag", eventData);
		}

		// The event system delivers OnDrop before OnEndDrag, so a parent still equal to root or
		// startParent means no zone moved it; after an accepted drop SetParentZone has made the
		// zone startParent, so the item is snapped into it again.
		if ((transform.parent == rootTransform || transform.parent == startParent) && settings.autoReturnToStartParent) {
			ReturnToStartParent();
		}
		image.raycastTarget      = true;
		canvasGroup.blocksRaycasts = true;
	}

	public void ReturnToStartParent() {
		if (settings.debugOn) {
			Debug.Log(gameObject.name + " ReturnToStartParent: " + startParent.name);
		}

		// The placeholder is removed first so the saved sibling index applies to the layout
		// without it.
		if (emptyPlaceHolder != null && placeHolderParent != null) {
			placeHolderParent.RemoveChild(emptyPlaceHolder);
		}

		transform.SetParent(startParent);
		transform.localPosition = Vector2.zero;

		if (settings.setNativeSize) {
			image.SetNativeSize();
		}

		transform.SetSiblingIndex(siblingIndex);
	}

	/// <summary>
	/// Moves the item into a zone without keeping its world position, claims the zone through
	/// childDragHandler, and makes the zone the startParent for later returns; hide deactivates the
	/// whole GameObject.
	/// </summary>
	public void SetParentZone(DropZone parentZone, bool hide) {
		if (settings.debugOn) {
			Debug.Log(gameObject.name + " SetParentZone: " + parentZone.name);
		}

		this.parentZone = parentZone;
		parentZone.childDragHandler = this;
		transform.SetParent(parentZone.transform, false);
		transform.localPosition = Vector3.zero;
		startParent = parentZone.transform;
		if (settings.setNativeSize) {
			image.SetNativeSize();
		}

		if (hide) {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills missing links from the hierarchy; a null reporter makes SendMessage target this
	/// object's own components.
	/// </summary>
	private void CheckReferences() {
		if (image == null) {
			image = GetComponentInChildren<Image>();
		}

		if (rootTransform == null) {
			rootTransform = transform.root;
		}

		if (reporter == null) {
			reporter = gameObject;
		}
	}
}

}
