/*
 * Handles one step of the dog-care sequence, finished in one of three ways. A click step succeeds
 * when the tool is released over its collider while its id is the controller's active one. A drag
 * step sums pointer travel inside the collider until it reaches dragNeeded. A stay step sums time
 * inside until it reaches stayNeeded. The controller calls StartDragging, then DragTool every
 * frame, then StopDragging, while mouse entry and exit set insideTarget. EndStep plays feedback,
 * animates the dog and hands control back to the controller, which disables this step and moves
 * on.
 */
using UnityEngine;
using EvraTro;

namespace Tamagochi
{
    using static ManagerSound;

    public class ActionStep : MonoBehaviour
    {
        public static Controller controller;

        public ActionType actionType;

        public Sprite toolSprite;
        public GameObject completionImage;
        public ParticleSystem particles;

        /// <summary>
        /// The drag goal is measured in screen pixels of pointer travel, and the stay goal in
        /// seconds.
        /// </summary>
        public float dragNeeded, stayNeeded;

        public AudioClip soundStart;
        public AudioClip soundEnd;
        public AudioClip instruction;


        public int id = -1;

        private bool _active = false;
        /// <summary>
        /// The controller sets this on press and clears it on release. The stay timer and mouse
        /// entry count only while it is true.
        /// </summary>
        public bool active { get { return _active; } set { _active = value; } }
        public ToolSelectionItem uiButton;

        public int dogIndex;
        public string dogAnimation;
        public string dogLoop;
        public string idleDog;
        public float dogLoopTime;
        public float endWait;

        //Drag variables
        private bool dragging;
        public bool insideTarget;
        public float dragAmount;
        public float stayAmount;
        /// <summary>
        /// Cached in Start only when particles exist. Every use sits behind a particles null check.
        /// </summary>
        ParticleSystem.EmissionModule emission;

        /// <summary>
        /// Keeps a drag step from calling EndStep more than once per press.
        /// </summary>
        bool ended;

        bool dragAnimLaunched = false;
        Vector3 previousPos;

        void Start()
        {
            active = false;

            //Disable the particle system of the tool if there is one
            if (particles != null)
            {
                particles.gameObject.SetActive(false);
                emission = particles.emission;
                emission.enabled = false;
            }

            if (completionImage != null)
                completionImage.SetActive(false);
        }

        void Update()
        {
            //Is setting the water thingy and is inside the target
            if (actionType == ActionType.ACTION_STAY)
            {
                if (insideTarget)
                {
                    // The stay timer pauses when the press ends, because active goes false.
                    if (!active) return;
                    stayAmount += Time.deltaTime;
                    if (stayAmount >= stayNeeded)
                    {
                        EndStep();
                    }
                }
            }
        }

        //Called when a tool is selected and used
        public void StartDragging()
        {
            if (!active) return;

            // Each press starts drag and stay progress from zero, so progress does not carry over
            // between presses.
            dragAmount = stayAmount = 0f;
            ended = false;
            print("Start dragging");
            controller.tool.GetComponent<SpriteRenderer>().sprite = toolSprite;

            // This named step gets an extra PlaySound call with these arguments, besides the
            // one-shot below.
            if (gameObject.name == "MangueraStep")
                ManagerSound.PlaySound(soundStart, true, 1, 1, SoundType.EFFECT);

            ManagerSound.PlayEffect(soundStart);
            if (actionType == ActionType.ACTION_STAY)
            {
                if (particles != null)
                {
                    // Parenting to the tool keeps the particles at the cursor while dragging.
                    particles.transform.parent = controller.tool.transform;
                    particles.transform.localPosition = Vector3.zero;

                    particles.gameObject.SetActive(true);
                    emission.enabled = true;
                }
            }
        }

        public void StopDragging()
        {
            //It was a static action, check if mouse click and is matching the ID

            if (actionType == ActionType.ACTION_CLICK)
            {
                // The controller clears active before calling here. So the click test relies on
                // insideTarget from the last entry and on the id match.
                if (insideTarget && id == controller.active_id)
                {
                    print("CORRECT!");
                    if (particles != null)
                    {
                        particles.gameObject.SetActive(true);
                        emission.enabled = true;
                    }
                    if (completionImage != null)
                        completionImage.SetActive(true);

                    EndStep();
                }
                else
                {
                    print("Incorrect :(");
                }
            }

            if (actionType == ActionType.ACTION_DRAG)
            {
                // Releasing a drag step returns the dog to its idle animation and parks the
                // particles back under this step.
                controller.AnimateDog(dogIndex, idleDog, string.Empty, 0, idleDog);
                if (particles != null)
                {
                    emission.enabled = false;
                    particles.transform.parent = this.transform;
                }
            }

            if (actionType == ActionType.ACTION_STAY)
            {
                if (particles != null)
                {
                    emission.enabled = false;
                    particles.transform.parent = this.transform;
                    particles.gameObject.SetActive(false);
                }
            }

            // Only these two named steps stop effect sounds on release.
            if (gameObject.name == "MangueraStep" || gameObject.name == "HairStep")
                ManagerSound.StopType(SoundType.EFFECT);
        }


        public void DragTool()
        {
            if (actionType == ActionType.ACTION_DRAG)
            {
                //When is inside the item
                if (insideTarget)
                {
                    dragAmount += DeltaDrag();
                    // The drag animation starts once per entry. Leaving the target clears
                    // dragAnimLaunched.
                    if (!dragAnimLaunched)
                        controller.AnimateDog(dogIndex, dogAnimation, string.Empty, 0, dogAnimation);

                    dragAnimLaunched = true;

                    //When ends the dragging
                    if (dragAmount > dragNeeded && !ended)
                    {
                        ended = true;
                        print("End dragging amount!");
                        EndStep();
                    }
                }
                else
                {
                    if (dragAnimLaunched)
                        controller.AnimateDog(dogIndex, idleDog, string.Empty, 0, idleDog);
                }
            }
        }

        //Detect when the cursor is inside an interactable item when is dragging
        void OnMouseEnter()
        {
            // Entry is ignored unless the step is active, so hovering before a press does not mark
            // it inside.
            if (!active) 
                return;

            insideTarget = true;
            if (actionType == ActionType.ACTION_DRAG)
            {
                // Resets the reference point, so the first DeltaDrag measures from the entry point
                // rather than from an old position.
                previousPos = Input.mousePosition;
                if (particles != null)
                {
                    particles.transform.parent = controller.tool.transform;
                    particles.transform.localPosition = Vector3.zero;

                    particles.gameObject.SetActive(true);
                    emission.enabled = true;
                }

                ManagerSound.PlaySound(soundStart, true, 1, 1, SoundType.EFFECT);
            }
        }

        void OnMouseExit()
        {
            // insideTarget clears even when the step is inactive.
            insideTarget = false;
            if (actionType == ActionType.ACTION_DRAG)
            {
                //Disable the particle system
                if (particles != null)
                {
                    emission.enabled = false;
                    particles.transform.parent = this.transform;
                }

                dragAnimLaunched = false;
                ManagerSound.StopType(SoundType.EFFECT);
            }
        }

        float DeltaDrag()
        {
            // Returns the distance in screen pixels since the previous call or entry.
            Vector3 actualPos = Input.mousePosition;
            float amount = Vector3.Distance(previousPos, actualPos);
            previousPos = actualPos;
            return amount;
        }

        void EndStep()
        {
            // Drag and stay steps stop their effect sound before the end sound plays.
            if (actionType == ActionType.ACTION_DRAG || actionType == ActionType.ACTION_STAY)
            {
                ManagerSound.StopType(SoundType.EFFECT);
            }

            print("Ended step: " + gameObject.name);
            ManagerSound.PlayEffect(soundEnd);

            if (actionType == ActionType.ACTION_CLICK)
            {
                //Shower the particles
                if (particles != null)
                {
                    // Click steps get a one-off burst of 20 particles. Continuous emission is then
                    // switched off for every type.
                    particles.Emit(20);
                }
            }

            if (particles != null)
            {
                emission.enabled = false;
            }

            // Plays the step animation once, then its loop, then idle after dogLoopTime.
            controller.AnimateDog(dogIndex, dogAnimation, dogLoop, dogLoopTime, idleDog);
            controller.EndStep();
        }

        public void Disable()
        {
            this.gameObject.SetActive(false);
            active = false;
        }

    }
}
