/*
 * Shows one of four panels (general message, item obtained, image, narration) on a shared canvas
 * group: each Display method stores its event, fills and activates its panel, and fades the canvas
 * in when it is not fully opaque. An advance, requested by Submit or AdvanceMessage, is handled in
 * Update by fading the canvas out and then calling the Hide method of the first active panel in
 * the order general, item, image, narration, which clears it and completes the stored event. Only
 * one current event is kept, so each Hide completes whatever was displayed last.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace GameScripts.EventManagers
{
    public class GeneralMessageManager : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Text dialogText;

        [SerializeField]
        private GameObject generalMessageScreen;

        [SerializeField]
        private Image imageDisplay;

        [SerializeField]
        private GameObject imageScreen;

        [SerializeField]
        private GameObject itemObtainedScreen;

        [SerializeField]
        private Text itemObtainedText;

        [SerializeField]
        private Image itemObtainedImage;

        [SerializeField]
        private Text itemObtainedQuantityText;

        [SerializeField]
        private GameObject narrationScreen;

        [SerializeField]
        private Text narrationText;

        private BaseEvent currentEvent;

        private InputActions inputActions;

        /// <summary>
        /// Reset by every Display method so a press left over from the previous message doesn't
        /// close the new one at once.
        /// </summary>
        private bool shouldAdvance;

        /// <summary>
        /// True only at alpha exactly 1, so presses during a fade in either direction don't set
        /// shouldAdvance.
        /// </summary>
        private bool isCanvasShowing => canvasGroup.alpha == 1f;

        private bool isGeneralMessageScreenShowing => generalMessageScreen.activeInHierarchy;

        private bool isImageScreenShowing => imageScreen.activeInHierarchy;

        private bool isItemObtainedScreenShowing => itemObtainedScreen.activeInHierarchy;

        private bool isNarrationScreenShowing => narrationScreen.activeInHierarchy;

        /// <summary>
        /// Unlike Submit, not gated on canvas alpha, though Update still acts only while a panel is
        /// active.
        /// </summary>
        public void AdvanceMessage()
        {
            shouldAdvance = true;
        }

        private void Awake()
        {
            inputActions = new InputActions();
            inputActions.UI.Submit.performed += Submit_performed;
        }

        public void DisplayGeneralMessage(GeneralMessageEvent generalMessageEvent)
        {
            currentEvent = generalMessageEvent;
            shouldAdvance = false;
            dialogText.text = generalMessageEvent.Text;
            generalMessageScreen.SetActive(true);
            if (!isCanvasShowing)
            {
                StartCoroutine(UICommon.FadeCanvasIn(canvasGroup));
            }
        }

        public void DisplayImage(DisplayImageEvent displayImageEvent)
        {
            currentEvent = displayImageEvent;
            shouldAdvance = false;
            imageDisplay.sprite = displayImageEvent.ImageToDisplay;
            imageScreen.SetActive(true);
            if (!isCanvasShowing)
            {
                StartCoroutine(UICommon.FadeCanvasIn(canvasGroup));
            }
        }

        public void DisplayItemObtainedScreen(ItemManipulationEvent itemManipulationEvent)
        {
            currentEvent = itemManipulationEvent;
            shouldAdvance = false;
            // For example 3 of an item named Key show "Obtained Key" and "x 3".
            itemObtainedText.text = $"Obtained {itemManipulationEvent.Item.Name}";
            itemObtainedImage.sprite = itemManipulationEvent.Item.Thumbnail;
            itemObtainedQuantityText.text = $"x {itemManipulationEvent.Quantity}";
            itemObtainedScreen.SetActive(true);
            if (!isCanvasShowing)
            {
                StartCoroutine(UICommon.FadeCanvasIn(canvasGroup));
            }
        }

        public void DisplayNarrationEvent(NarrationEvent narrationEvent)
        {
            currentEvent = narrationEvent;
            shouldAdvance = false;
            narrationText.text = narrationEvent.Text;
            narrationScreen.SetActive(true);
            if (!isCanvasShowing)
            {
                // Narration raises OSCManager's canvas layer to 1002 once the fade-in ends;
                // HideNarrationScreen sets it back to 100. Skipped when there is no OSCManager
                // instance.
                StartCoroutine(UICommon.FadeCanvasIn(canvasGroup, () => { OSCManager.Instance?.ChangeCanvasLayer(1002); }));
            }
        }

        public void HideGeneralMessageScreen()
        {
            generalMessageScreen.SetActive(false);
            dialogText.text = string.Empty;
            currentEvent.CompleteEvent();
        }

        public void HideItemObtainedScreen()
        {
            itemObtainedText.text = string.Empty;
            itemObtainedImage.sprite = null;
            itemObtainedQuantityText.text = string.Empty;
            itemObtainedScreen.SetActive(false);
            currentEvent.CompleteEvent();
        }

        public void HideImageScreen()
        {
            imageDisplay.sprite = null;
            imageScreen.SetActive(false);
            currentEvent.CompleteEvent();
        }

        /// <summary>
        /// Narration, unlike the other panels, runs its own fade-out and completes the event only
        /// in that fade's callback.
        /// </summary>
        public void HideNarrationScreen()
        {
            OSCManager.Instance?.ChangeCanvasLayer(100);
            StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, () =>
            {
                narrationScreen.SetActive(false);
                narrationText.text = string.Empty;
                currentEvent.CompleteEvent();
            }));
        }

        private void OnDisable()
        {
            inputActions.Disable();
        }

        private void OnEnable()
        {
            inputActions.Enable();
        }

        private void Submit_performed(InputAction.CallbackContext obj)
        {
            if (isCanvasShowing)
            {
                shouldAdvance = true;
            }
        }

        private void Update()
        {
            if (shouldAdvance)
            {
                // An advance with no active panel stays set until the next Display call resets it.
                if (isGeneralMessageScreenShowing || isItemObtainedScreenShowing || isImageScreenShowing ||
                    isNarrationScreenShowing)
                {
                    // Cleared before the fade starts so the fade runs only once per advance.
                    shouldAdvance = false;
                    StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, () =>
                    {
                        // Panels are checked again after the fade, in a fixed order; if several
                        // are active only the first is hidden.
                        if (isGeneralMessageScreenShowing)
                        {
                            HideGeneralMessageScreen();
                        }
                        else if (isItemObtainedScreenShowing)
                        {
                            HideItemObtainedScreen();
                        }
                        else if (isImageScreenShowing)
                        {
                            HideImageScreen();
                        }
                        else if (isNarrationScreenShowing)
                        {
                            HideNarrationScreen();
                        }
                    }));
                }
            }
        }
    }
}
