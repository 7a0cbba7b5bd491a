/*
 * On start, destroys the active scene object named Calen.
 */
using UnityEngine;

public class EndDemoAutoRun : MonoBehaviour
{
    [SerializeField]
    private GameObject ReturnToTitleButton;

    private void Start()
    {
        Destroy(GameObject.Find("Calen"));
    }
}
