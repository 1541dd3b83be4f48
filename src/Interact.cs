/*
 * Lets the player use Interactable objects in trigger range. Entering a trigger stores the
 * interactable and shows its prompt, and F starts or cancels the interaction. A timed interaction
 * locks movement, plays a special animation, pulls the character into place and fills the
 * interactable's bar as interactionTimer counts down. An instant one finishes at once. Finishing
 * deactivates the interactable and passes it to ObjectiveManager. An interactionTimer of -1 means
 * idle.
 */
using UnityEngine;

public class Interact : MonoBehaviour {
    CameraControls cameraControls;
    PlayerControls playerControls;
    HackerGUI hackerGUI;
    ObjectiveManager objectiveManager;
    Animator sarahAnimator;

    Interactable currentInteractable;
    float interactionTimer;

    public void StartInteraction()
    {
        // A timeToFinish of zero or less means the interaction completes immediately.
        if(currentInteractable.timeToFinish > 0)
        {
            hackerGUI.ChangeContextualAction("Cancel", currentInteractable.transform.position);
            // A positive timer marks an interaction in progress, which is what Update and the F
            // key check.
            interactionTimer = currentInteractable.timeToFinish;
            currentInteractable.SetBar(true);
            playerControls.moveEnabled = false;
            currentInteractable.ChangeBarSize(0);
            sarahAnimator.SetInteger("SpecialAnims", 1);
        }
        else
        {
            FinishInteraction();
        }
    }

    public void BreakInteraction()
    {
        // Restores the interactable's own prompt, because the player is still in its trigger.
        hackerGUI.ChangeContextualAction(currentInteractable.action, currentInteractable.transform.position);
        interactionTimer = -1;
        currentInteractable.SetBar(false);
        playerControls.moveEnabled = true;
        sarahAnimator.SetInteger("SpecialAnims", 0);
    }
    
    public void FinishInteraction()
    {
        hackerGUI.ChangeContextualAction("", Vector3.zero);
        interactionTimer = -1;
        currentInteractable.SetBar(false);
        playerControls.moveEnabled = true;
        sarahAnimator.SetInteger("SpecialAnims", 0);
        // Once inactive, the interactable is ignored by OnTriggerEnter, so it cannot be used
        // again.
        currentInteractable.active = false;
        objectiveManager.OnInteractionFinished(currentInteractable);
        // Cleared only after ObjectiveManager has received the finished interactable.
        currentInteractable = null;
    }

    void LerpCharacter()
    {
        // charOffset is in the interactable's local space and is rotated into world space here.
        Vector3 offset = currentInteractable.transform.rotation * currentInteractable.charOffset;
        Vector3 lerpPos = currentInteractable.transform.position + offset;
        // Looking along -offset points the character back toward the interactable.
        Quaternion lerpRot = Quaternion.LookRotation(-offset);
        transform.position = Vector3.Lerp(transform.position, lerpPos, 0.5f);
        transform.rotation = Quaternion.Lerp(transform.rotation, lerpRot, 0.5f);
        // Eases the animated model's local rotation to identity so it lines up with the root.
        sarahAnimator.transform.localRotation = Quaternion.Lerp(sarahAnimator.transform.localRotation, Quaternion.identity, 0.5f);
    }

    private void OnTriggerEnter(Collider other)
    {
        Interactable tempInteractable = other.gameObject.GetComponent<Interactable>();
        if (tempInteractable && tempInteractable.active)
        {
            hackerGUI.ChangeContextualAction(tempInteractable.action, tempInteractable.transform.position);
            currentInteractable = tempInteractable;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving any trigger, not only the interactable's, cancels a running interaction and
        // clears the prompt.
        if (interactionTimer > 0)
            BreakInteraction();
        hackerGUI.ChangeContextualAction("", Vector3.zero);
        currentInteractable = null;
    }

    // Use this for initialization
    void Start () {
        cameraControls = gameObject.GetComponent<CameraControls>();
        playerControls = gameObject.GetComponent<PlayerControls>();
        hackerGUI = gameObject.GetComponent<HackerGUI>();
        sarahAnimator = gameObject.GetComponentInChildren<Animator>();
        objectiveManager = gameObject.GetComponent<ObjectiveManager>();
        interactionTimer = -1;
        currentInteractable = null;
    }
	
	// Update is called once per frame
	void Update () {
        if(interactionTimer > 0)
        {
            if(currentInteractable == null)
            {
                BreakInteraction();
            }
            else
            {
                interactionTimer -= Time.deltaTime;
                if (interactionTimer <= 0)
                {
                    FinishInteraction();
                }
                else
                {
                    LerpCharacter();
                    // The bar fill is the elapsed fraction: with timeToFinish 4 and 1 second left,
                    // it is 0.75.
                    float size = Mathf.Clamp(1 - interactionTimer / currentInteractable.timeToFinish, 0, 1);
                    currentInteractable.ChangeBarSize(size);
                }
            }
        }

		if(Input.GetKeyDown(KeyCode.F) && currentInteractable != null)
        {
            if (interactionTimer > 0)
                BreakInteraction();
            else
                StartInteraction();
        }
	}
}
