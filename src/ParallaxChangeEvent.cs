/*
 * Changes the backgrounds under the scene's ParallaxBackgrounds object. It can enable, disable or
 * destroy an existing background, or instantiate a new one from Resources. The camera's
 * CameraBoundaryUpdater keeps a list of current background names, which Remove and Set keep in
 * step with the scene.
 */
using System;
using UnityEngine;

[Serializable]
public class ParallaxChangeEvent : BaseEvent
{
    public GameObject ParallaxBackground;
    public ParallaxChangeEventType ParallaxChangeEventType;

    public override string EventType => "Parallax Change";

    private GameObject FindParallaxBG(string parallaxBGName)
    {
        var parallaxGroup = GameObject.Find("ParallaxBackgrounds");
        // Unity appends "(Clone)" to instantiated objects, so the lookup falls back to that form.
        // For example, prefab "Hills" set at runtime appears as "Hills(Clone)".
        var parallaxBG = parallaxGroup.transform.Find(parallaxBGName);
        if (parallaxBG == null)
        {
            parallaxBG = parallaxGroup.transform.Find(parallaxBGName + "(Clone)");
        }

        return parallaxBG?.gameObject;
    }

    public override void ProcessEvent()
    {
        var parallaxBG = FindParallaxBG(ParallaxBackground.name);

        // Set goes ahead even when no matching child exists, because it creates one. The other
        // actions run only when the background was found.
        if (parallaxBG != null || ParallaxChangeEventType == ParallaxChangeEventType.Set)
        {
            if (ParallaxChangeEventType == ParallaxChangeEventType.Disable)
            {
                parallaxBG.gameObject.SetActive(false);
            }
            else if (ParallaxChangeEventType == ParallaxChangeEventType.Enable)
            {
                parallaxBG.gameObject.SetActive(true);
            }
            else if (ParallaxChangeEventType == ParallaxChangeEventType.Remove)
            {
                UnityEngine.Object.Destroy(parallaxBG.gameObject);

                var cameraBoundary = Camera.main.GetComponent<CameraBoundaryUpdater>();
                foreach (var parallaxState in cameraBoundary.CurrentParallaxBGs)
                {
                    // The list stores the prefab name, while the destroyed object may carry the
                    // (Clone) suffix, so both forms are compared. The loop breaks right after the
                    // removal, before the changed list is enumerated again.
                    if (parallaxState.ParallaxObjectName == parallaxBG.name || parallaxState.ParallaxObjectName + "(Clone)" == parallaxBG.name)
                    {
                        cameraBoundary.CurrentParallaxBGs.Remove(parallaxState);
                        break;
                    }
                }
            }
            else if (ParallaxChangeEventType == ParallaxChangeEventType.Set)
            {
                var parallaxGroup = GameObject.Find("ParallaxBackgrounds");
                var parallaxBGResource = Resources.Load<GameObject>("Prefabs/Backgrounds/" + ParallaxBackground.name);
                var parallaxGO = UnityEngine.Object.Instantiate(parallaxBGResource, parallaxGroup.transform.position, Quaternion.identity);
                parallaxGO.transform.SetParent(parallaxGroup.transform);
                var cameraBoundary = Camera.main.GetComponent<CameraBoundaryUpdater>();
                cameraBoundary.CurrentParallaxBGs.Add(new ParallaxState
                {
                    ParallaxObjectName = ParallaxBackground.name
                });
            }
        }
        CompleteEvent();
    }
}
