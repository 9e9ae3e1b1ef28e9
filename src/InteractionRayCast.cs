/*
 * While the player is inside a trigger tagged InteractionRaycast, casts a ray every frame along
 * the main camera's forward direction. When the ray hits a collider tagged Interact, it shows the
 * pop-up, and an E press calls Interact on that collider's IInteractable. After an interaction,
 * isInsideCollider is cleared, so raycasting stops until the trigger is entered again.
 */
using StarterAssets;
using UnityEngine;

public class InteractionRayCast : MonoBehaviour
{
    [SerializeField] private GameObject interactPopUp;
    private Camera playerCamera;
    /// <summary>
    /// Cleared when an interaction fires; set again by the next frame that hits something not
    /// tagged Interact or runs the outside branch.
    /// </summary>
    [SerializeField] private bool canInteract = true;
    [SerializeField] private bool isInsideCollider;
    [SerializeField] private float raycastDistance;

    void Start()
    {
        playerCamera = Camera.main;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("InteractionRaycast"))
        {
            isInsideCollider = true;
            InteractPopUp(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("InteractionRaycast"))
        {
            isInsideCollider = false;
            InteractPopUp(false);
        }
    }

    void Update()
    {
        if (isInsideCollider)
        {
            // The inverted mask casts against every layer except Ignore Raycast.
            LayerMask ignoreRaycastLayerMask = 1 << LayerMask.NameToLayer("Ignore Raycast");
            Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
            RaycastHit hit;

            // Check if the ray hits anything within the specified distance
            if (Physics.Raycast(ray, out hit, raycastDistance, ~ignoreRaycastLayerMask))
            {
                if (hit.collider.CompareTag("Interact"))
                {
                    // Show pop-up
                    interactPopUp.SetActive(true);
                    
                    IInteractable interact = hit.collider.GetComponent<IInteractable>();
                    if (Input.GetKeyDown(KeyCode.E))
                    {
                        if (canInteract)
                        {
                            // A target tagged Interact with no IInteractable returns here without
                            // using up canInteract.
                            if (interact == null) { return; }
                            canInteract = false;
                            InteractionRay(interact);
                        }
                    }

                }
                else
                {
                    InteractPopUp(false);
                    canInteract = true;
                }
            }
        }
        else
        {
            InteractPopUp(false);
            canInteract = true;
        }
        
    }

    private void OnDrawGizmos()
    {
        if (isInsideCollider && playerCamera != null)
        {
            // Set the color for the ray visualization
            Gizmos.color = Color.red;
            // Draw the ray
            Gizmos.DrawRay(playerCamera.transform.position, playerCamera.transform.forward * raycastDistance);
        }
        else 
        {
            InteractPopUp(false);
        }
    }
    void InteractionRay(IInteractable interact)
    {
        interact.Interact();
        // The next frame takes the outside branch, which hides the pop-up and restores
        // canInteract; raycasting resumes only after OnTriggerEnter sets the flag again.
        isInsideCollider = false;
    }

    void InteractPopUp(bool active)
    {
        if (interactPopUp != null)
        {
            interactPopUp.SetActive(active);
        }
    }
}
