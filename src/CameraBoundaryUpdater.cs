/*
 * Points the child Cinemachine camera's confiner at a PolygonCollider2D found by scene path, which
 * keeps the camera inside the current area's bounds. The path is TilemapName/Boundaries, or
 * TilemapName/Boundaries/GridName when a grid name is given. Start applies the serialized names.
 * UpdateCameraBounds can later switch areas and records the names it was given.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class CameraBoundaryUpdater : MonoBehaviour
{
    private CinemachineVirtualCamera gameCamera;
    public string GridName;

    [SerializeField]
    public string TilemapName;

    public List<ParallaxState> CurrentParallaxBGs = new List<ParallaxState>();
    private float xMax;
    private float xMin;
    private float yMax;
    private float yMin;

    public PolygonCollider2D GetCurrentBoundaries()
    {
        PolygonCollider2D camBounds = null;
        if (!string.IsNullOrEmpty(GridName))
        {
            camBounds = GameObject.Find(TilemapName + "/Boundaries/" + GridName)
                .GetComponent<PolygonCollider2D>();
        }
        else
        {
            camBounds = GameObject.Find(TilemapName + "/Boundaries")
                .GetComponent<PolygonCollider2D>();
        }

        return camBounds;
    }

    private void Start()
    {
        gameCamera = GetComponentInChildren<CinemachineVirtualCamera>();
        UpdateCameraBounds(TilemapName, GridName);
    }

    public void UpdateCameraBounds(string tilemapName, string gridName)
    {
        PolygonCollider2D camBounds = null;

        if (!string.IsNullOrEmpty(gridName))
        {
            camBounds = GameObject.Find(tilemapName + "/Boundaries/" + gridName)
                .GetComponent<PolygonCollider2D>();
        }
        else
        {
            camBounds = GameObject.Find(tilemapName + "/Boundaries")
                .GetComponent<PolygonCollider2D>();
        }

        GridName = gridName;
        TilemapName = tilemapName;

        // This lookup covers calls made before Start has run.
        if (gameCamera == null)
        {
            gameCamera = GetComponentInChildren<CinemachineVirtualCamera>();
        }

        var confiner = gameCamera.GetComponent<CinemachineConfiner>();
        confiner.m_BoundingShape2D = camBounds;
        // Confining screen edges keeps the whole view inside the shape, not just the camera
        // centre.
        confiner.m_ConfineScreenEdges = true;
    }
}
