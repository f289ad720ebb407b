/*
 * A falling note tinted by its key index, with a random sprite on its first child. It moves down
 * at the controller's noteSpeed each frame, and passing below the key line destroys it and removes
 * the front entry of activeNotes. Play destroys it and leaves list removal to the caller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Piano{
    public class Note : MonoBehaviour
    {
        public static Controller controller;

        public Sprite[] noteSprites;

        [HideInInspector]
        public int id = -1;

        private void Start()
        {
        }

        public void SetId(int id)
        {
            this.id = id;

            SpriteRenderer sR = GetComponent<SpriteRenderer>();
            SpriteRenderer child = transform.GetChild(0).GetComponent<SpriteRenderer>();

            sR.color = controller.noteColors[id];
            child.sprite = noteSprites[Random.Range(0, noteSprites.Length)];
        }

        private void Update()
        {
            transform.position += controller.noteSpeed * Time.deltaTime * Vector3.down;

            if (transform.position.y < controller.keyPositions[0].y)
            {
                Destroy(gameObject);
                controller.activeNotes.RemoveAt(0);
            }
        }

        public void Play()
        {
            print("Note played");
            Destroy(gameObject);
        }
    }
}
