/*
 * Extension helpers that activate whole object trees and find objects or components by their
 * hierarchy path.
 */
using System.Linq;
using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetActiveRecursivelyExt(this GameObject gameObject, bool state)
    {
        foreach (Transform child in gameObject.transform)
        {
            child.gameObject.SetActiveRecursivelyExt(state);
        }

        gameObject.SetActive(state);
    }

    public static GameObject FindExt(this string path)
    {
        // Every call scans all loaded objects, inactive ones included, and compares each object's
        // full path. It returns null when none match.
        return Object.FindObjectsOfType<GameObject>(true)
            .FirstOrDefault(gameObj => gameObj.transform.GetPath() == path);
    }

    public static T GetComponentOrParentComponent<T>(this GameObject targetObject)
    {
        var targetComponent = targetObject.GetComponent<T>();
        if (targetComponent == null)
        {
            targetComponent = targetObject.GetComponentInParent<T>();
        }

        return targetComponent;
    }

    public static string GetPath(this Transform current)
    {
        string returnPath = string.Empty;
        if (current.parent == null)
        {
            // Paths begin with a slash, so Door under Level gives /Level/Door.
            returnPath = "/" + current.name;
        }
        else
        {
            returnPath = current.parent.GetPath() + "/" + current.name;
        }

        return returnPath;
    }
}
