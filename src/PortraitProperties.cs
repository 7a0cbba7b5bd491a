using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serialize the portrait.
/// Function DisableExpressions() goes though each expression's children and disables them.
/// Function ModifyTint() changes the tint of all images.
/// Function SetArm goes through a parent object's children, finds the selected child,
/// and enables it based on values in ConversationSetExpressionEvent.
/// </summary>
public class PortraitProperties : MonoBehaviour{

    public Transform LeftArm;
    public Transform Expressions;
    public Transform RightArm;
    public AudioClip VoiceClip;

    /// <summary>
    /// Hides every child of Expressions. Callers then enable at most one.
    /// </summary>
    public void DisableExpressions(){
        foreach (Transform child in this.Expressions) {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets a grey tint with full alpha on the root Image and on every nested Image. Requires an
    /// Image component on this object.
    /// </summary>
    public void ModifyTint(float tintValue){
        GetComponent<Image>().color = new Color(tintValue, tintValue, tintValue, 1);
        this.ModifyTint(this.transform, tintValue);
    }

    /// <summary>
    /// Walks the whole hierarchy recursively, tinting each child that has an Image.
    /// </summary>
    private void ModifyTint(Transform parent, float tintValue){
        foreach (Transform child in parent) {
            var image = child.gameObject.GetComponent<Image>();
            if (image != null) {
                image.color = new Color(tintValue, tintValue, tintValue, 1);
            }

            if (child.childCount > 0) {
                this.ModifyTint(child.transform, tintValue);
            }
        }
    }

    /// <summary>
    /// Enables only the child named by value. An unknown name falls back to "Normal", and if that
    /// is missing every child is disabled. An empty or null value leaves the arm unchanged.
    /// </summary>
    public void SetArm(Transform arm, string value){
        if (!string.IsNullOrEmpty(value)) {
            var normalArm = arm.Find(value);
            if (normalArm == null) {
                normalArm = arm.Find("Normal");
            }

            foreach (Transform child in arm) {
                if (child == normalArm) {
                    child.gameObject.SetActive(true);
                } else {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// "Default", empty or an unknown name all leave every expression hidden.
    /// </summary>
    public void SetExpression(string value){
        DisableExpressions();
        if (!string.IsNullOrEmpty(value)) {
            if (value != "Default") {
                var expression = Expressions.Find(value);
                if (expression != null) {
                    expression.gameObject.SetActive(true);
                }
            }
        }
    }
}
