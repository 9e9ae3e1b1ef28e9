/*
 * Each Left Control press flips a crouch flag and swaps the object's local scale between full size
 * (1) and a uniform 0.3 on every axis.
 */
using UnityEngine;

public class CrouchController : MonoBehaviour
{
    private bool isCrouching = false;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            ToggleCrouch();
        }
    }

    void ToggleCrouch()
    {
        if (isCrouching)
        {
            transform.localScale = Vector3.one;
        }
        else
        {
            transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        }

        isCrouching = !isCrouching;
    }
}
