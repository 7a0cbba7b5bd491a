using UnityEngine;
using UnityEngine.UI;

public class CutoutMaskUI : Image
{
    // unmasked areas show the maskable graphic with it's material
    // and the default Image shader
    //  
    // masked areas will use this material for rendering,
    // which uses the standard and our custom stencil op
    // to prevent overwriting the contents of the stencil buffer
    //  
    // This means you can stencil any "maskable" image (a Sprite, floating in space)
    // the same as you can a Mask. They can share the same graphic settings
    // they are just comparing it in different ways

    public override Material materialForRendering
    {
        get
        {
            // A copy so the NotEqual stencil test leaves the base material unchanged; a new copy
            // is made on each get.
            var result = new Material(base.materialForRendering);
            result.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            return result;
        }
    }
}
