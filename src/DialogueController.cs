using System.Collections.Generic;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Doll riddle. answers[0] is the correct answer, and all answers are shuffled onto the buttons.
/// </summary>
public class DialogueController : MonoBehaviour , IInteractable
{
    [SerializeField] private string dialogue;
    [SerializeField] private TextMeshProUGUI dialogueText;
    [SerializeField] private string[] answers;
    [SerializeField] private TextMeshProUGUI[] answerText;
    [SerializeField] private Button[] answerButton;
    [SerializeField] private GameObject dialogueCanvas;

    private string[] answersShuffled;

    private FirstPersonController firstPersonController;

    private DollController dollController;

    // Start is called before the first frame update
    void Start()
    {
        firstPersonController = FindFirstObjectByType<FirstPersonController>();
        dollController = FindFirstObjectByType<DollController>();
    }

    public void Interact()
    {
        // Stops player movement and frees the cursor so the buttons can be clicked. Both answer
        // paths undo this.
        firstPersonController.enabled = false;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        dialogueCanvas.SetActive(true);

        dialogueText.text = dialogue;

        // Create a new array to hold the shuffled answers
        answersShuffled = new string[answers.Length];

        // Copy the answers array into the shuffled array
        answers.CopyTo(answersShuffled, 0);

        // Shuffle the answers array
        for (int i = answersShuffled.Length - 1; i > 0; i--)
        {
            int randomIndex = Random.Range(0, i + 1);
            string temp = answersShuffled[i];
            answersShuffled[i] = answersShuffled[randomIndex];
            answersShuffled[randomIndex] = temp;
        }

        // Place the answers in to the Text Boxes
        for (int i = 0; i < answerText.Length; i++)
        {
            answerText[i].text = answersShuffled[i];
        }

        // Assigned the Answers
        AssignAnswers();
    }

    void AssignAnswers()
    {
        for (int i = 0; i < answerText.Length; i++)
        {
            // The listeners of an earlier Interact go first, so a click runs only this answer.
            answerButton[i].onClick.RemoveAllListeners();

            // Correctness is matched by text, so any answer equal in text to answers[0] counts as
            // correct.
            if (answerText[i].text == answers[0])
            {
                answerButton[i].onClick.AddListener(CorrectAnswer);
            }
            else
            {
                answerButton[i].onClick.AddListener(IncorrectAnswer);
            }
        }
    }

    void CorrectAnswer()
    {
        dialogueCanvas.SetActive(false);
        firstPersonController.enabled = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Destroy takes effect at the end of the frame, so the DollLaughed call below still runs.
        Destroy(gameObject);


        dollController.DollLaughed();
    }

    void IncorrectAnswer()
    {
        dialogueCanvas.SetActive(false);
        firstPersonController.enabled = true;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Call Move Doll
        dollController.MoveDoll(transform);

        // Call Find Tinker 
        TinkersController tinkerController = GameObject.FindGameObjectWithTag("Tinker").GetComponent<TinkersController>();
        if (tinkerController)
        {
            tinkerController.StartHunt(gameObject);
        }
    }
}
