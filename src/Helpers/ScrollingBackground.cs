/*
 * Moves every row transform along the chosen direction at scrollingSpeed units per second while
 * active is set, and moves any row that drops below disappearPoint back to the top. A recycled row
 * goes one sprite height above the current highest row, so the rows loop without end. Awake fills
 * spriteRenderers from the child objects when the inspector list is empty, because the respawn
 * step reads the first renderer's sprite height.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Template.Helpers
{
    public class ScrollingBackground : MonoBehaviour
    {
        public bool active;
        public Direction direction;
        public List<Transform> rows;
        public List<SpriteRenderer> spriteRenderers;
        public Transform[] sprites;
        public float scrollingSpeed;
        public Transform disappearPoint;
        public Transform spawnPoint;
        private Vector2 spawnPosition;

        private void Awake()
        {
            CheckReferences();
        }

        // Update is called once per frame
        private void Update()
        {
            if (active)
            {
                // Scrolling runs before the relocation check, so a row that passes disappearPoint
                // in this frame is moved back up within the same frame.
                ScrollTransform(direction);
                CheckRelocation(direction);
            }
        }

        private void ScrollTransform(Direction direction)
        {
            foreach (var row in rows)
                row.transform.Translate(direction.ToVector2() * scrollingSpeed * Time.deltaTime);
        }

        private void CheckRelocation(Direction direction)
        {
            // Only the y axis is compared against disappearPoint, whatever the scroll direction.
            foreach (var row in rows)
                if (row.transform.localPosition.y < disappearPoint.localPosition.y)
                {
                    // The highest row is looked up again for each recycled row, so two rows that
                    // fall through in one frame are placed at the same spot above that row.
                    spawnPosition = ReturnSpawnPosition(ReturnLastRow(rows), this.spriteRenderers[0]);
                    row.localPosition = spawnPosition;
                }
        }

        private Vector2 ReturnSpawnPosition(Transform lastRow, SpriteRenderer spriteRenderer)
        {
            // Example: if the highest row sits at local (0, 4) and the sprite is 2 units tall, the
            // recycled row is placed at (0, 6).
            return new Vector2(lastRow.localPosition.x, lastRow.localPosition.y + spriteRenderers[0].sprite.bounds.size.y);
        }

        private Transform ReturnLastRow(List<Transform> rows)
        {
            // Rows are ranked by world y, and the first row at that height is returned; rows must
            // not be empty, since Max throws on an empty sequence.
            float maxY = rows.Max(row => row.transform.position.y);
            return rows.Where(row => row.transform.position.y == maxY).FirstOrDefault();
        }

        private void CheckReferences()
        {
            if (spriteRenderers.Any() == false)
            {
                spriteRenderers = transform.ChildListMonoBehaviour<SpriteRenderer>();
            }
        }
    }
}
