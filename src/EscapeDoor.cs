/*
 * A door that loads the scene named Main Menu on interaction, but only once the doll controller
 * reports canEscape. While the player stays in its trigger, it shows either the collected/needed
 * code count or an escape prompt. It hides that text when anything leaves the trigger.
 */
using StarterAssets;
using TMPro;
using UnityEngine;

public class EscapeDoor : MonoBehaviour , IInteractable
{
    [SerializeField] private SceneChanger changer;

    [SerializeField] private TextMeshProUGUI codesNeeded;
    DollController dollController;
    
    void Start()
    {
        dollController = FindFirstObjectByType<DollController>();
    }

    public void Interact()
    {
        // Ensure doll controller is assigned before usage
        if (dollController == null)
        {
            return;
        }
        
        if (dollController.canEscape)
        {
            changer.LoadLevel("Main Menu");
            Debug.Log("Win condition here!!!");
        }
        else 
        {
            Debug.Log("Find more dolls");
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // Runs every physics step while the player is inside, so the text follows the count as it
        // changes; for example, 2 of 5 codes shows "Codes needed: 2 / 5".
        if (other.tag == "Player")
        {
            // Prevent winning until collected all codes
            if (dollController.codesCollected < dollController.numberOfCodesNeeded)
            {
                codesNeeded.gameObject.SetActive(true);
                codesNeeded.text = $"Codes needed: {dollController.codesCollected} / {dollController.numberOfCodesNeeded}";
            }
            else
            {
                codesNeeded.gameObject.SetActive(true);
                codesNeeded.text = $"Press E to Escape";
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        codesNeeded.gameObject.SetActive(false);
    }
}
