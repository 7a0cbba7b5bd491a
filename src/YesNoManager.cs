/*
 * Shows a yes/no question on a fading canvas and runs the matching callback once the canvas fades
 * out. Yes, No and Cancel each fade out first, and No and Cancel share the no callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class YesNoManager : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public Action NoButtonCallback;
    public GameObject YesButton;
    public Action YesButtonCallback;
    public Text YesNoContext;

    private InputActions inputActions;

    /// <summary>
    /// True only at alpha exactly 1, so Cancel is ignored while a fade is still running.
    /// </summary>
    public bool IsCanvasShowing => CanvasGroup.alpha == 1;

    private void Awake()
    {
        // Built in Awake, which Unity runs before OnEnable enables the actions.
        inputActions = new InputActions();
        inputActions.UI.Cancel.performed += Cancel_performed;
    }

    private void Cancel_performed(InputAction.CallbackContext obj)
    {
        if (IsCanvasShowing)
        {
            StartCoroutine(UICommon.FadeCanvasOut(CanvasGroup, () => { NoButtonCallback?.Invoke(); }));
        }
    }

    public void DisplayQuestion(string question, Action yesCallback, Action noCallback)
    {
        NoButtonCallback = noCallback;
        YesButtonCallback = yesCallback;

        YesNoContext.text = question;

        // A dialog that is already visible just gets the new text and callbacks; the Yes button is
        // selected only after a fresh fade-in.
        if (CanvasGroup.alpha == 0)
        {
            EventSystem.current.SetSelectedGameObject(null);

            StartCoroutine(UICommon.FadeCanvasIn(CanvasGroup, ()=> { EventSystem.current.SetSelectedGameObject(YesButton); }));
        }
    }

    public void NoSelected()
    {
        StartCoroutine(UICommon.FadeCanvasOut(CanvasGroup, () => { NoButtonCallback?.Invoke(); }));
    }

    private void OnDisable()
    {
        inputActions.Disable();
    }

    private void OnEnable()
    {
        inputActions.Enable();
    }

    public void YesSelected()
    {
        StartCoroutine(UICommon.FadeCanvasOut(CanvasGroup, () => { YesButtonCallback.Invoke(); }));
    }
}
