/*
 * Drives three Template.Helpers components on bare GameObjects, advancing the engine loop with
 * RunFrames between steps. The drag test checks that a DragHandler maps pointer positions through
 * the camera passed to Init instead of the main camera. The scroll test checks that a ScrollGUI
 * still opens after its object is deactivated and reactivated partway through opening, and the
 * teleport test checks that the trigger collider is a trigger again after a parentless object
 * enters.
 */
using Template.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Dragging, scroll panels and teleports on plain objects, run by the engine stand-in's frames (Template.Helpers).
    /// </summary>
    public class InputTests : GameTest
    {
        [Fact]
        public void DraggedItemFollowsTheCameraItWasGiven()
        {
            // A main camera exists as well, so the test can tell which of the two cameras the
            // handler used.
            new GameObject("main camera").AddComponent<Camera>();
            Camera customCamera = new GameObject("custom camera").AddComponent<Camera>();
            customCamera.transform.position = new Vector3(0, 0, -10);
            GameObject item = new GameObject("item");
            item.transform.SetParent(new GameObject("zone").transform);
            item.AddComponent<Image>();
            DragHandler dragHandler = item.AddComponent<DragHandler>();
            dragHandler.Init(1, null, ZoneType.Source, null, customCamera);
            dragHandler.active = true;
            RunFrames(1);

            dragHandler.OnDrag(new PointerEventData(null) { position = new Vector2(3, 4) });
            // The expected position keeps the pointer's x and y with a z of 10, worked through the
            // custom camera placed at z -10.
            Assert.Equal(new Vector3(3, 4, 10), item.transform.position);
        }

        [Fact]
        public void ScrollOpensAfterItsObjectWasHiddenMidway()
        {
            GameObject panel = new GameObject("scroll");
            ScrollGUI scroll = panel.AddComponent<ScrollGUI>();
            scroll.leftTopPanel = panel.AddComponent<Image>();
            // fillAmount 0 starts the panel closed; openSpeed and menu as an active state let
            // Toggle act while the StateManager reports menu.
            scroll.leftTopPanel.fillAmount = 0;
            scroll.settings.openSpeed = 2;
            scroll.settings.activeStates.Add(GameState.menu);
            scroll.Construct(new StateManager { gameState = GameState.menu }, null);

            scroll.Toggle(0, true);
            RunFrames(5);
            // Deactivating after five frames interrupts the opening; the second Toggle and sixty
            // more frames must still bring the scroll fully open.
            panel.SetActive(false);
            panel.SetActive(true);
            scroll.Toggle(0, true);
            RunFrames(60);
            Assert.True(scroll.IsOpen());
        }

        [Fact]
        public void TeleportTriggersAgainAfterAnObjectWithoutParentEntered()
        {
            GameObject teleportObject = new GameObject("teleport");
            // The object stays inactive while its components and fields are set, so nothing runs
            // on half-set fields before SetActive(true).
            teleportObject.SetActive(false);
            Teleport teleport = teleportObject.AddComponent<Teleport>();
            teleport.teleportCollider = teleportObject.AddComponent<Collider2D>();
            teleport.teleportCollider.isTrigger = true;
            teleport.destination = new GameObject("destination").transform;
            teleport.detectionTag = "Player";
            teleport.detectAndTeleportParent = true;
            teleportObject.SetActive(true);

            // The physics engine's message on entering the trigger
            teleportObject.SendMessage("OnTriggerEnter2D", new GameObject("player") { tag = "Player" }.AddComponent<Collider2D>());
            // The entering object has no parent even though detectAndTeleportParent is on; after
            // two frames the collider is expected to be a trigger again, ready for the next entry.
            RunFrames(2);
            Assert.True(teleport.teleportCollider.isTrigger);
        }
    }
}
