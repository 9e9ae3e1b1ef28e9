using UnityEngine;

public class JumpScareController : MonoBehaviour
{
    private static GameObject JumpScareCamera;
    // Start is called before the first frame update
    void Start()
    {
        JumpScareCamera = GameObject.FindGameObjectWithTag("JumpScare");
    }

    /// <summary>
    /// Static so any script can call it. It needs Start to have found an object tagged JumpScare,
    /// and it shows that object's first child.
    /// </summary>
    public static void StartJumpScare()
    {
        JumpScareCamera.transform.GetChild(0).gameObject.SetActive(true);
    }
}
