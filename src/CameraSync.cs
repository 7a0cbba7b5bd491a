using Cinemachine;
using UnityEngine;
using UnityEngine.U2D;

public class CameraSync : MonoBehaviour
{
    internal int zoom = 1;

    internal Rect pixelRect = Rect.zero;

    internal float orthoSize = 1f;

    internal int cinemachineVCamZoom = 1;

    [SerializeField]
    Camera mainCamera;

    [SerializeField]
    PixelPerfectCamera pixelPerfectCamera;

    Camera thisCamera;

    UnityEngine.Events.UnityAction<CinemachineBrain> cameraUpdated;

    internal bool cropFrameXAndY;

    internal bool cropFrameXOrY;

    internal bool useStretchFill;

    internal bool useOffscreenRT;

    internal int offscreenRTWidth;

    internal int offscreenRTHeight;

    internal float unitsPerPixel;

    private void LateUpdate()
    {
        // Recomputed every frame so screen size changes take effect.
        CalculateCameraProperties(Screen.width, Screen.height);
    }

    /// <summary>
    /// Unity callback on script's start event.
    /// </summary>
    public void Start()
    {
        thisCamera = GetComponent<Camera>();
        pixelPerfectCamera = mainCamera.GetComponent<PixelPerfectCamera>();

        // Kept in a field so OnDestroy removes the same delegate instance.
        cameraUpdated = brain => { UpdatePosition(); };
        // After each Cinemachine brain update, this camera copies the pixel-perfect camera's
        // position.
        CinemachineCore.CameraUpdatedEvent.AddListener(cameraUpdated);
    }

    /// <summary>
    /// Unity callback on script's destroy event: the shared camera event stops calling it.
    /// </summary>
    private void OnDestroy()
    {
        CinemachineCore.CameraUpdatedEvent.RemoveListener(cameraUpdated);
    }

    /// <summary>
    /// Unity callback for OnPreCull event.
    /// </summary>
    private void OnPreCull()
    {
        // Rect.zero means fullscreen; any other rect limits rendering to that pixel area.
        if (pixelRect != Rect.zero)
        {
            thisCamera.pixelRect = pixelRect;
        }
        else
        {
            thisCamera.rect = new Rect(0, 0, 1, 1);
        }
    }

    /// <summary>
    /// Unity callback for OnPostRender event.
    /// </summary>
    private void OnPostRender()
    {
        // Restores the output rect after rendering; OnPreCull sets the render rect again before
        // the next frame.
        thisCamera.pixelRect = CalculatePostRenderPixelRect(mainCamera.aspect, Screen.width,
            Screen.height);
    }

    private void UpdatePosition()
    {
        thisCamera.transform.position = pixelPerfectCamera.transform.position;
    }

    internal void CalculateCameraProperties(int screenWidth, int screenHeight)
    {
        var assetsPPU = pixelPerfectCamera.assetsPPU;
        var refResolutionX = pixelPerfectCamera.refResolutionX;
        var refResolutionY = pixelPerfectCamera.refResolutionY;
        var upscaleRT = pixelPerfectCamera.upscaleRT;
        var pixelSnapping = pixelPerfectCamera.pixelSnapping;
        var cropFrameX = pixelPerfectCamera.cropFrameX;
        var cropFrameY = pixelPerfectCamera.cropFrameY;
        var stretchFill = pixelPerfectCamera.stretchFill;

        cropFrameXAndY = cropFrameY && cropFrameX;
        cropFrameXOrY = cropFrameY || cropFrameX;
        // Stretch fill only applies when both axes are cropped.
        useStretchFill = cropFrameXAndY && stretchFill;

        // Calculate actual scale
        var cameraZoomY = screenHeight / refResolutionY;
        var cameraZoomX = screenWidth / refResolutionX;
        // Integer division: 1920x1080 over a 320x180 reference gives zoom 6; never below 1 even on
        // screens smaller than the reference.
        zoom = System.Math.Max(1, System.Math.Min(cameraZoomY, cameraZoomX));

        // Calculate off-screen RT resolution
        useOffscreenRT = false;
        offscreenRTWidth = 0;
        offscreenRTHeight = 0;

        if (cropFrameXOrY)
        {
            // Only the frame needs off-screen RT, pixel perfect is maintained without off-screen RT
            if (upscaleRT == false)
            {
                if (useStretchFill)
                {
                    // Use the off-screen RT to achieve upscaled stretch fill
                    useOffscreenRT = true;
                    offscreenRTWidth = zoom * refResolutionX;
                    offscreenRTHeight = zoom * refResolutionY;
                }
            }
            else
            {
                // Always use the off-screen RT to achieve upscaled RT effects
                useOffscreenRT = true;

                if (cropFrameXAndY)
                {
                    // Classic pixel-perfect behaviour, always use an precise off-screen RT for maintaining
                    // pixel perfect
                    offscreenRTWidth = refResolutionX;
                    offscreenRTHeight = refResolutionY;
                }
                else if (cropFrameY)
                {
                    // Adjust the size of the X axis of the off-screen RT to get pixel-perfect on the Y axis.
                    // The size is divided by two to get the possibly maximum X axis resolution,
                    // X axis will be enlarged to fit with the screen by using point filtering
                    offscreenRTWidth = (screenWidth / zoom) / 2 * 2;
                    offscreenRTHeight = refResolutionY;
                }
                else
                {
                    // Adjust the size of the Y axis of the off-screen RT to get pixel-perfect on the X axis
                    // The size is divided by two to get the possibly maximum Y axis resolution,
                    // Y axis will be enlarged to fit with the screen by using point filtering
                    offscreenRTWidth = refResolutionX;
                    offscreenRTHeight = (screenHeight / zoom) / 2 * 2;
                }
            }
        }
        else
        {
            if (upscaleRT && zoom > 1)
            {
                // Two side black bars possibly produced by keeping vert- aspect ratio or origin proportion
                useOffscreenRT = true;
                // / 2 * 2 rounds down to an even size, e.g. 1366 / 4 = 341 becomes 340.
                offscreenRTWidth = (screenWidth / zoom) / 2 * 2;
                offscreenRTHeight = (screenHeight / zoom) / 2 * 2;
            }
        }

        // Calculate actual rendering rect
        pixelRect = Rect.zero; // Leaves the camera to fullscreen

        // Without an upscaled RT, cropping renders to a centred sub-rect of the screen; with an
        // RT, the camera fills the RT.
        if (cropFrameXOrY && upscaleRT == false)
        {
            if (!useStretchFill)
            {
                // Adjust the camera to render on a portion of the RT who has exact same resolution
                // with the camera logic resolution, let blit to do filtered scaling
                if (cropFrameXAndY)
                {
                    pixelRect.width = zoom * refResolutionX;
                    pixelRect.height = zoom * refResolutionY;
                }
                else if (cropFrameY)
                {
                    pixelRect.width = screenWidth;
                    pixelRect.height = zoom * refResolutionY;
                }
                else
                {
                    pixelRect.width = zoom * refResolutionX;
                    pixelRect.height = screenHeight;
                }

                // Integer division drops an odd pixel when centring, e.g. (1366 - 1280) / 2 = 43.
                pixelRect.x = (screenWidth - (int)pixelRect.width) / 2;
                pixelRect.y = (screenHeight - (int)pixelRect.height) / 2;
            }
        }
        else if (useOffscreenRT)
        {
            pixelRect = new Rect(0, 0, offscreenRTWidth, offscreenRTHeight);
        }

        // Calculate actual orthographic size
        if (cropFrameY)
        {
            // Half the reference height in world units: 180 * 0.5 / 16 PPU = 5.625.
            orthoSize = refResolutionY * 0.5f / assetsPPU;
        }
        else if (cropFrameX)
        {
            // Cinemachine provides one property (ie. m_Lens.OrthographicSize) to change the FOV
            // for us. But as this property only records one dimension (it is designed for normal
            // resolution independent stretch behaviour). For supporting fixed pixel FOV we need
            // to handle our FOV change ourselves.
            var pixelRectAspectRatio = (pixelRect == Rect.zero) ?
                ((float)screenWidth / screenHeight) :
                (pixelRect.width / pixelRect.height);
            // Vertical size follows from the fixed width: 320 / (16/9) * 0.5 / 16 = 5.625.
            orthoSize = refResolutionX / pixelRectAspectRatio * 0.5f / assetsPPU;
        }
        else
        {
            // Cinemachine provides one property (ie. m_Lens.OrthographicSize) to change the FOV
            // for us. But as this property only records one dimension (it is designed for normal
            // resolution independent stretch behaviour). For supporting fixed pixel FOV we need
            // to handle our FOV change ourselves.
            if (upscaleRT && (zoom > 1))
            {
                // Use the actual RT height as the center axis distance to orthograhic border
                orthoSize = offscreenRTHeight * 0.5f / assetsPPU;
            }
            else
            {
                // Use the visible height as the center axis distance to orthograhic border
                var height = (pixelRect == Rect.zero) ? screenHeight : pixelRect.height;
                // Visible height scaled down by zoom: 1080 * 0.5 / (6 * 16) = 5.625.
                orthoSize = (height * 0.5f) / (zoom * assetsPPU);
            }
        }

        // Calculate actual units per pixel
        if (upscaleRT || (!upscaleRT && pixelSnapping))
        {
            // With an upscaled RT or snapping, movement steps by one asset pixel; otherwise by one
            // screen pixel at the current zoom.
            unitsPerPixel = 1.0f / assetsPPU;
        }
        else
        {
            unitsPerPixel = 1.0f / (zoom * assetsPPU);
        }
    }

    /// <summary>
    /// With stretch fill, the largest centred rect of the camera aspect that fits the screen;
    /// otherwise the off-screen RT scaled by zoom and centred.
    /// </summary>
    internal Rect CalculatePostRenderPixelRect(float cameraAspect, int screenWidth, int screenHeight)
    {
        Rect rect = new Rect();

        if (pixelPerfectCamera.stretchFill)
        {
            // Wider screen gets full height with side bars: 2560x1080 at 16/9 gives width 1920 and
            // x 320.
            if ((float)screenWidth / screenHeight > cameraAspect)
            {
                rect.height = screenHeight;
                rect.width = screenHeight * cameraAspect;
                rect.x = (screenWidth - (int)rect.width) / 2;
                rect.y = 0;
            }
            else
            {
                rect.width = screenWidth;
                rect.height = screenWidth / cameraAspect;
                rect.y = (screenHeight - (int)rect.height) / 2;
                rect.x = 0;
            }
        }
        else
        {
            rect.height = zoom * offscreenRTHeight;
            rect.width = zoom * offscreenRTWidth;
            rect.x = (screenWidth - (int)rect.width) / 2;
            rect.y = (screenHeight - (int)rect.height) / 2;
        }

        return rect;
    }
}
