/*
 * Shows or hides title-screen props from global flags: a prop is active only when its key exists
 * with the value 1, and hidden when the key is missing or holds any other value.
 */
using UnityEngine;

public class TitleScreenManager : MonoBehaviour
{
    [SerializeField] GameObject MartasApple;

    private void SetObjectVisibility(GameObject prop, string variable)
    {
        bool objectState = false;

        if (DataManager.Instance.SystemDataStructure.ContainsKey(variable))
        {
            objectState = DataManager.Instance.SystemDataStructure[variable] == 1;

        }

        prop.SetActive(objectState);
    }
    public void Start()
    {
        SetObjectVisibility(MartasApple, "MartasApple");
    }
}
