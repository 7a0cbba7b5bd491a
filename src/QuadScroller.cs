/*
 * Scrolls the renderer's texture offset each frame by SpeedX and SpeedY sixteenths of the texture
 * per second.
 */
using UnityEngine;

public class QuadScroller : MonoBehaviour
{
    private Material material;

    public float SpeedX;
    public float SpeedY;

    private Vector2 velocity;

    public void Awake()
    {
        material = GetComponent<Renderer>().material;
    }

    public void Update()
    {
        velocity = new Vector2(SpeedX * (1f / 16f), SpeedY * (1f / 16f));
        material.mainTextureOffset += velocity * Time.deltaTime;
    }
}
