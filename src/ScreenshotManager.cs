/*
 * Captures the view of a dedicated screenshot camera as PNG bytes and turns such bytes back into
 * sprites. TakeScreenshot must run as a coroutine. It switches the camera on, waits for the end of
 * the frame, renders into the camera's target texture and reads the area that CameraSync gives. It
 * then switches the camera off and passes the PNG to the callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    private Camera screenshotCamera;
    private CameraSync cameraSync;

    public Sprite ConvertToSprite(byte[] imageData)
    {
        // LoadImage replaces the 1280x720 starting size with the image's own size, and the
        // sprite's pivot is its bottom-left corner.
        Texture2D texture = new Texture2D(1280, 720);
        texture.LoadImage(imageData);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    private void Start()
    {
        screenshotCamera = "/Cameras/ScreenshotCamera".FindExt().GetComponent<Camera>();
        cameraSync = screenshotCamera.GetComponent<CameraSync>();
    }

    public IEnumerator TakeScreenshot(Action<byte[]> callbackAction)
    {
        screenshotCamera.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();

        RenderTexture currentRenderTexture = RenderTexture.active;

        RenderTexture.active = screenshotCamera.targetTexture;

        screenshotCamera.Render();

        int width = (int)cameraSync.pixelRect.width;
        int height = (int)cameraSync.pixelRect.height;

        Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);

        texture2D.ReadPixels(cameraSync.pixelRect, 0, 0);
        texture2D.Apply();

        RenderTexture.active = currentRenderTexture;

        byte[] textureAsPng = texture2D.EncodeToPNG();
        // The PNG bytes are all that is kept, so the texture is released.
        Destroy(texture2D);

        screenshotCamera.gameObject.SetActive(false);

        callbackAction(textureAsPng);
    }
}
