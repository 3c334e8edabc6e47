/*
 * Draggable task item: on drag start it records its sibling index, moves under rootTransform and
 * stops blocking raycasts so the zone under the pointer can receive the drop; while dragging it
 * follows the pointer through the main camera; at drag end, if no drop handling has reparented it,
 * it goes back to startParent. SetParentZone places it on a zone's drop point and makes that point
 * its new home. Init and UpdateDrag must run before any drag, since the settings and both
 * transforms are used then.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Template;
using Zenject;

namespace Template.Nordemex
{
    /*
     * manages the tasks drag items
     */
    public class DragItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public TextMeshProUGUI txt;
        public Transform rootTransform;
        public Transform startParent;
        public DropZoneItem parentZone;
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Set through UpdateMatchId; this class only stores it.
        /// </summary>
        public int matchId;
        /// <summary>
        /// Index among siblings saved at drag start so ReturnToStartParent can restore the order,
        /// e.g. the third of four items goes back to slot 2; before any drag it is 0.
        /// </summary>
        private int siblingIndex;
        public bool active = true;

        private TaskDragUI taskDragUI;

        //factory
        public class Factory : PlaceholderFactory<DragItem>
        {
        }
        //init
        public void Init(TaskDragUI taskDragUI)
        {
            this.taskDragUI = taskDragUI;
            CheckReferences();
        }

        //update values
        public void UpdateText(string text)
        {
            txt.text = text;
        }

        public void SetTextColor(Color color)
        {
            txt.color = color;
        }

        public void UpdateMatchId(int matchId)
        {
            this.matchId = matchId;
        }

        public void UpdateDrag(Transform rootTransform, Transform startParent)
        {
            this.rootTransform = rootTransform;
            this.startParent = startParent;
        }

        //drag item handling

        public void OnBeginDrag(PointerEventData eventData)
        {
            if(!active)
            {
                return;
            }

            if(taskDragUI.settings.debugOn)
            {
                Debug.Log(gameObject.name + " BeginDrag");
            }

            // Read before reparenting, because after SetParent the index would refer to the root's
            // children.
            siblingIndex = transform.GetSiblingIndex();

            // worldPositionStays true keeps the item where it is on screen while it leaves the
            // start parent's layout.
            transform.SetParent(rootTransform, true);
            // Lets raycasts pass through the dragged item so the zone beneath it gets enter, exit
            // and drop events.
            canvasGroup.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!active)
            {
                return;
            }

            Vector3 screenPoint = eventData.position;
            // The camera's z, negated, is the distance to the z=0 plane; a camera at z=-10 gives
            // 10, so the item lands on that plane when the camera faces +z.
            screenPoint.z = Camera.main.transform.position.z * -1;

            transform.position = Camera.main.ScreenToWorldPoint(screenPoint);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (taskDragUI.settings.debugOn)
            {
                Debug.Log(gameObject.name + " EndDrag");
            }

            if(!active)
            {
                return;
            }

            // Still under the root means the drop did not reparent it, so it snaps back to
            // startParent.
            if (transform.parent == rootTransform)
            {
                ReturnToStartParent();
            }
            // Raycasts are restored in both cases so the item can be grabbed again.
            canvasGroup.blocksRaycasts = true;
        }

        //return to start parent
        public void ReturnToStartParent()
        {
            if (taskDragUI.settings.debugOn)
            {
                Debug.Log(gameObject.name + " ReturnToStartParent: " + startParent.name);
            }

            // Reparented with world position kept, then zeroed so it sits at the parent's origin.
            transform.SetParent(startParent);
            transform.localPosition = Vector3.zero;
            transform.SetSiblingIndex(siblingIndex);
        }

        //set drag drop parent
        public void SetParentZone(DropZoneItem dropZone)
        {
            parentZone = dropZone;

            if (dropZone != null)
            {
                //move to new dropZone
                if (taskDragUI.settings.debugOn)
                {
                    Debug.Log(gameObject.name + " Set dropZone: " + dropZone.name);
                }
                
                // worldPositionStays false keeps local values, which the next line zeroes.
                transform.SetParent(dropZone.dropPoint, false);
                transform.localPosition = Vector3.zero;
                // The drop point becomes the new home, so a later drag that ends nowhere returns
                // the item to this zone, not to its first slot.
                startParent = dropZone.dropPoint;
            }
            else
            {
                //move to start parent
                ReturnToStartParent();
            }
        }

        public void Remove()
        {
            Destroy(gameObject);
        }

        //Check References
        void CheckReferences()
        {
            if (txt == null)
            {
                txt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
