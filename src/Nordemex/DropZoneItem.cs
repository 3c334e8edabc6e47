/*
 * Drop target for drag items: it tints its panel while a dragged DragItem hovers, hands a dropped
 * item and itself to TaskDragUI.ItemDroppedInZone, and clears childItem when that same item is
 * dragged out. Its content shows either text or an image, never both. Construct runs on injection
 * and captures the panel's starting colour; Init supplies the TaskDragUI whose settings give the
 * hover colour and debug flag, so Init must come before pointer events that read them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Nordemex
{
    /*
     * manages the tasks drop zone
     */
    public class DropZoneItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler
    {
        public TextMeshProUGUI txt;
        public Image dropPanel;
        public Transform dropPoint;
        public Image contentImage;

        public int matchId;
        /// <summary>
        /// This class only clears it, in OnPointerExit; it never assigns it.
        /// </summary>
        public DragItem childItem;
        public bool active = true;

        /// <summary>
        /// Captured in Construct so SetHighlight(false) can restore the panel's original colour.
        /// </summary>
        private Color dropPanelStaringColor;
        private TaskDragUI taskDragUI;

        //factory
        public class Factory : PlaceholderFactory<DropZoneItem>
        {
        }

        //init
        [Inject]
        public void Construct()
        {
            CheckReferences();
            dropPanelStaringColor = dropPanel.color;
        }
        public void Init(TaskDragUI taskDragUI)
        {
            this.taskDragUI = taskDragUI;
        }

        //pointer enters dropzone with item
        public void OnPointerEnter(PointerEventData eventData)
        {
            // eventData.dragging limits highlighting to hovers that carry something, not plain
            // pointer movement.
            if (active && eventData.dragging)
            {
                // GetComponentInChildren also checks the dragged object itself, so a dragged
                // DragItem is found directly.
                DragItem dropItem = eventData.pointerDrag.GetComponentInChildren<DragItem>();

                // Only DragItem drags light the zone; other draggable objects leave it in its
                // normal colour.
                SetHighlight(dropItem != null);
            }
        }

        //drop item
        public void OnDrop(PointerEventData eventData)
        {
            if(!active)
            {
                return;
            }

            if (taskDragUI.settings.debugOn)
            {
                Debug.Log(gameObject.name + " Drop");
            }

            // The hover tint is cleared whether or not the dropped object is a DragItem.
            SetHighlight(false);

            DragItem dropItem = eventData.pointerDrag.GetComponentInChildren<DragItem>();
            if (dropItem != null)
            {
                // What happens to the item is decided in ItemDroppedInZone; this zone only reports
                // the drop.
                taskDragUI.ItemDroppedInZone(dropItem, this);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (active)
            {
                SetHighlight(false);

                //remove item
                if (eventData.dragging)
                {
                    DragItem dropItem = eventData.pointerDrag.GetComponentInChildren<DragItem>();

                    // Only the item recorded as this zone's child is unlinked, so dragging some
                    // other item across the zone leaves childItem as it is.
                    if (dropItem != null && childItem == dropItem)
                    {
                        childItem = null;
                    }
                }
            }
        }

        public void UpdateMatchId(int matchId)
        {
            this.matchId = matchId;
        }

        public void UpdateText(string text)
        {
            // Text and image exclude each other: non-empty text shows the label and hides the
            // image, empty text does the reverse.
            bool text_is_valid = !Tools.IsNullOrEmpty(text);

            ShowContentText(text_is_valid);
            ShowContentImage(!text_is_valid);

            if (txt != null)
            {
                txt.UpdateText(text);
            }
        }

        public void UpdateImage(Sprite sprite)
        {
            // The same rule from the image side: a sprite shows the image and hides the label.
            bool sprite_is_valid = sprite != null;

            ShowContentText(!sprite_is_valid);
            ShowContentImage(sprite_is_valid);

            if (contentImage != null)
            {
                contentImage.sprite = sprite;
                ShowContentImage(sprite != null);
            }
        }

        void ShowContentImage(bool enable)
        {
            if(contentImage != null)
            {
                contentImage.gameObject.SetActive(enable);
            }
        }

        void ShowContentText(bool enable)
        {
            if (txt != null)
            {
                txt.gameObject.SetActive(enable);
            }
        }

        public void SetHighlight(bool enable)
        {
            if (dropPanel != null)
            {
                // taskDragUI is read only when enabling, so switching the highlight off needs no
                // Init.
                dropPanel.color = enable ? taskDragUI.settings.dropHoverColor : dropPanelStaringColor;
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
