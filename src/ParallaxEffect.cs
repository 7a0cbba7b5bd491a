/*
 * Moves a repeating background sprite by a fraction of the camera's x position to create parallax.
 * Once the camera passes one sprite width beyond the start point, it shifts that start point by
 * one width.
 */
using UnityEngine;

public class ParallaxEffect : MonoBehaviour
{
    private GameObject gameCamera;
    private float length;

    public Vector3 CurrentPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    //position of the object when the scene starts
    public float StartPosition;

    //Origin is 0,0 position.
    //Smaller value (positive or negative) is the parallax speed
    public float ParallaxSpeed;

    public void Start()
    {
        gameCamera = FindObjectOfType<Camera>().gameObject;
        length = GetComponent<SpriteRenderer>().bounds.size.x;
    }

    public void Update()
    {
        // This is the camera travel that the layer does not follow. For example, camera x 20 with
        // speed 0.25 gives 15, which is compared against StartPosition plus or minus length.
        float parallaxSpeedCalc = gameCamera.transform.position.x * (1 - ParallaxSpeed);
        float parallaxSpeedBasedOnCameraMovement = gameCamera.transform.position.x * ParallaxSpeed;

        //where the object should be
        Vector3 newPosition = new Vector3(
            StartPosition + parallaxSpeedBasedOnCameraMovement,
            transform.position.y, transform.position.z);


        // A lerp factor of 1 simply sets the position.
        transform.position = Vector3.Lerp(transform.position, newPosition, 1f);


        if (parallaxSpeedCalc > StartPosition + length)
        {
            StartPosition = StartPosition + length;
        }
        else if (parallaxSpeedCalc < StartPosition - length)
        {
            StartPosition = StartPosition - length;
        }
    }
}
