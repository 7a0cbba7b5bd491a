// A stand-in for the Unity engine's 2D pixel-perfect camera: it keeps the settings the host gives
// it for the scripts to read; nothing is drawn.
namespace UnityEngine.U2D
{
    public class PixelPerfectCamera : Behaviour
    {
        public int assetsPPU { get; set; } = 100;
        public int refResolutionX { get; set; } = 320;
        public int refResolutionY { get; set; } = 180;
        public bool upscaleRT { get; set; }
        public bool pixelSnapping { get; set; }
        public bool cropFrameX { get; set; }
        public bool cropFrameY { get; set; }
        public bool stretchFill { get; set; }
    }
}
