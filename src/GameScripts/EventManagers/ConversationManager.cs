/*
 * Runs a portrait-based conversation driven by events: a start event fades the main canvas in,
 * set-character events spawn portrait prefabs into named overlay slots, dialog events type a line
 * into a bubble, expression events change a portrait's face and arms, and an end event destroys
 * the portraits and fades out. Each handler calls CompleteEvent on its event once its visual work
 * ends, which is how the event sequence moves on. Submit either finishes the typing at once or,
 * when the line is fully shown, closes it through CheckAndCloseDialog. characterLocationMapping,
 * filled by SetCharacterLocation, is what FadeActors tints and StopConversation clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameScripts.EventManagers
{
    public class ConversationManager : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private GameObject dialogAdvanceObject;

        [SerializeField]
        private CanvasGroup dialogBubbleGroup;

        [SerializeField]
        private Text dialogSpeakerText;

        [SerializeField]
        private Text dialogText;

        /// <summary>
        /// Slot name (a ConversationLocation enum name) to the character placed there;
        /// Dictionary.Add throws if a slot is filled again before StopConversation clears the map.
        /// </summary>
        private Dictionary<string, string> characterLocationMapping;

        private ConversationDialogEvent currentEvent;

        private InputActions inputActions;

        /// <summary>
        /// Set true only when the bubble fade-in finishes and false as soon as a fade-out starts.
        /// </summary>
        private bool isDialogBoxShowing;

        /// <summary>
        /// False while RenderText is still typing; Submit uses it to choose between skipping to the
        /// full line and closing it.
        /// </summary>
        private bool isTextRendered;

        private Coroutine renderTextCoroutine;

        /// <summary>
        ///     The delay between rendered letters in seconds
        /// </summary>
        private float textSpeed = 0.25f;

        /// <summary>
        /// Set only in fade callbacks, so it stays false during the fade-in; StartConversation and
        /// StopConversation do nothing, and complete nothing, when it already holds the state they
        /// would set.
        /// </summary>
        public bool IsCanvasShowing;

        private void Awake()
        {
            inputActions = new InputActions();
            inputActions.UI.Submit.performed += Submit_performed;
            characterLocationMapping = new Dictionary<string, string>();
        }

        private void CheckAndCloseDialog(BaseEvent currentEvent)
        {
            // The line is let go at once, so a later Submit cannot complete it a second time.
            this.currentEvent = null;
            // Peeks without advancing: when the next event is another line or an expression
            // change, the bubble stays up and the event completes at once, so consecutive lines
            // don't fade out and back in.
            var nextEvent = currentEvent.PeekNextEvent();
            var shouldKeepPanelOpen = nextEvent is ConversationDialogEvent || nextEvent is ConversationSetExpressionEvent;
            if (shouldKeepPanelOpen)
            {
                currentEvent.CompleteEvent();
                return;
            }

            // Otherwise the bubble fades out first and the event completes only in the fade
            // callback, after the advance marker is hidden.
            if (isDialogBoxShowing)
            {
                isDialogBoxShowing = false;
                StartCoroutine(UICommon.FadeCanvasOut(dialogBubbleGroup, () =>
                {
                    dialogAdvanceObject.SetActive(false);
                    currentEvent.CompleteEvent();
                }));
            }
            else
            {
                // Bubble not marked as shown, so the event completes without a fade.
                currentEvent.CompleteEvent();
            }
        }

        public void DisplayDialog(ConversationDialogEvent dialogEvent)
        {
            // Reread on every line, so a changed text-speed setting applies from the next line.
            var speed = DataManager.Instance.SystemDataStructure.GetTextSpeed();
            if (textSpeed != speed)
            {
                textSpeed = speed;
            }

            currentEvent = dialogEvent;
            SetDialogProperties();
            dialogAdvanceObject.SetActive(false);
            if (!isDialogBoxShowing)
            {
                StartCoroutine(UICommon.FadeCanvasIn(dialogBubbleGroup, () => { isDialogBoxShowing = true; }));
            }
        }

        /// <summary>
        /// The speaker's portrait gets tint 1 and every other placed character 0.65, so with two
        /// characters on stage the one not speaking is dimmed. Portraits are found by the "(Clone)"
        /// name Unity gives an instantiated prefab copy.
        /// </summary>
        private void FadeActors()
        {
            GameObject.Find($"{currentEvent.Speaker}(Clone)").GetComponent<PortraitProperties>()
                .ModifyTint(1f);
            foreach (var kvp in characterLocationMapping)
            {
                if (kvp.Value != currentEvent.Speaker)
                {
                    GameObject.Find($"{kvp.Value}(Clone)").GetComponent<PortraitProperties>()
                        .ModifyTint(0.65f);
                }
            }
        }

        private void OnDisable()
        {
            if (inputActions != null)
            {
                inputActions.Disable();
            }
        }

        private void OnEnable()
        {
            if (inputActions != null)
            {
                inputActions.Enable();
            }
        }

        private IEnumerator RenderText()
        {
            // One wait object built from the speed at start; each letter is followed by a wait, so
            // a 40-letter line at 0.25 s finishes after 10 s.
            var waitTimer = new WaitForSeconds(textSpeed);
            foreach (var letter in currentEvent.Text)
            {
                dialogText.text += letter;
                yield return waitTimer;
            }

            // Reached only when Submit hasn't stopped the coroutine; that path calls TextRendered
            // itself.
            TextRendered();
        }

        public void SetCharacterExpression(ConversationSetExpressionEvent setExpressionEvent)
        {
            var portrait = GameObject.Find($"{setExpressionEvent.Character}(Clone)").GetComponent<PortraitProperties>();
            if (portrait != null && portrait.Expressions != null)
            {
                if (portrait.Expressions != null)
                {
                    portrait.SetExpression(setExpressionEvent.Expression);
                }

                if (portrait.LeftArm != null)
                {
                    portrait.SetArm(portrait.LeftArm, setExpressionEvent.LeftArmChange);
                }

                if (portrait.RightArm != null)
                {
                    portrait.SetArm(portrait.RightArm, setExpressionEvent.RightArmChange);
                }
            }

            // Runs even when the portrait has no expressions, so the event still completes.
            CheckAndCloseDialog(setExpressionEvent);
        }

        public void SetCharacterLocation(ConversationSetCharacterEvent setCharacterEvent)
        {
            var location = transform.Find("ConversationCanvas/Overlay/" + Enum.GetName(typeof(ConversationLocation),
                setCharacterEvent.Location));
            var obj = (GameObject)Resources.Load($"Prefabs/Portraits/{setCharacterEvent.Character}");
            if (obj == null)
            {
                throw new Exception($"The prefab: {setCharacterEvent.Character}, could not be found.");
            }

            // The slot's world position plus the prefab's local position as an offset: a slot at
            // (100, 0, 0) and a prefab at (5, -20, 0) give (105, -20, 0).
            var pos = new Vector3(
                location.transform.position.x + obj.transform.localPosition.x,
                location.transform.position.y + obj.transform.localPosition.y,
                location.transform.position.z + obj.transform.localPosition.z);
            var portrait = Instantiate(obj, pos, Quaternion.identity);
            // Keeps only the sign of the prefab's x scale, with magnitude 1; facing Left then
            // negates it, so a prefab at x scale -2 facing Left ends at 1.
            var initialScale = new Vector3(portrait.transform.localScale.x > 0 ? 1 : -1, 1, 1);
            portrait.transform.SetParent(location.transform);
            //Flip the character 
            if (setCharacterEvent.FacingDirection == FacingDirection.Left)
            {
                initialScale = new Vector3(initialScale.x * -1, 1, 1);
            }

            portrait.transform.localScale = initialScale;
            characterLocationMapping.Add(location.name, setCharacterEvent.Character);

            setCharacterEvent.CompleteEvent();
        }

        private void SetDialogProperties()
        {
            FadeActors();
            dialogText.text = string.Empty;
            // Any "-P" in the speaker id is dropped from the shown name: "Guard-P" shows as
            // "Guard".
            dialogSpeakerText.text = currentEvent.Speaker.Replace("-P", string.Empty);
            isTextRendered = false;
            var portrait = GameObject.Find($"{currentEvent.Speaker}(Clone)").GetComponent<PortraitProperties>();
            if (portrait != null && portrait.VoiceClip != null)
            {
                // The voice started here is stopped in TextRendered.
                SoundManager.Instance.PlaySingle(portrait.VoiceClip, true);
            }

            renderTextCoroutine = StartCoroutine(RenderText());
        }

        public void StartConversation(ConversationStartEvent startEvent)
        {
            if (!IsCanvasShowing)
            {
                StartCoroutine(UICommon.FadeCanvasIn(canvasGroup, () =>
                {
                    IsCanvasShowing = true;
                    startEvent.CompleteEvent();
                }));
            }
        }

        public void StopConversation(ConversationEndEvent endEvent)
        {
            if (IsCanvasShowing)
            {
                foreach (var kvp in characterLocationMapping)
                {
                    // Destroys the first child of each recorded slot, the portrait parented there
                    // by SetCharacterLocation, before the map is cleared.
                    Destroy(transform.Find($"ConversationCanvas/Overlay/{kvp.Key}").GetChild(0).gameObject);
                }

                characterLocationMapping.Clear();

                StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, () =>
                {
                    IsCanvasShowing = false;
                    endEvent.CompleteEvent();
                }));
            }
        }

        private void Submit_performed(InputAction.CallbackContext obj)
        {
            if (IsCanvasShowing && currentEvent != null)
            {
                // First press while typing stops the coroutine and shows the whole line; a press
                // after that closes it.
                if (!isTextRendered)
                {
                    StopCoroutine(renderTextCoroutine);
                    dialogText.text = currentEvent.Text;
                    TextRendered();
                }
                else
                {
                    CheckAndCloseDialog(currentEvent);
                }
            }
        }

        private void TextRendered()
        {
            isTextRendered = true;
            SoundManager.Instance.StopSingle();
            dialogAdvanceObject.SetActive(true);
        }
    }
}
