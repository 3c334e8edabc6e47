/*
 * Creates NumberOfNPC objects at start-up, each showing one large yellow glyph. It uses
 * TextMeshPro when SpawnType is 0 and legacy TextMesh otherwise, so the two renderers carry the
 * same load.
 */
using UnityEngine;
using TMPro;


namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType;
        public Font TheFont;

        /// <summary>
        /// Twelve objects by default, each adding one text renderer to the scene.
        /// </summary>
        public int NumberOfNPC = 12;
        

        public Benchmark03()
        {
        }


        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {
            

            for (int i = 0; i < NumberOfNPC; i++)
            {
                // Any value other than 0, negatives included, takes the TextMesh branch.
                if (SpawnType == 0)
                {
                    // Create new GameObject
                    GameObject go = new GameObject();
                    // All objects sit at the origin, so the glyphs overlap exactly and drawing
                    // them costs fill rate more than layout.
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    // Opaque yellow: full red and green, no blue, alpha 255.
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    // Create new GameObject
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh textMesh = go.AddComponent<TextMesh>();

                    // TheFont must be assigned for this branch, or this line throws. Unity adds a
                    // MeshRenderer with TextMesh, and it needs the font's material to draw that
                    // font's atlas.
                    go.GetComponent<Renderer>().sharedMaterial = TheFont.material;

                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;

                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";

                }
            }    
        }
    }
}
