/*
 * Shows a speech bubble over a scene character named by the event: DisplayDialog picks the bubble
 * sprite, types the line letter by letter with the speaker's voice, and places the bubble at the
 * character's DialogPosition child projected to the screen, mirroring it to suit the facing and
 * keep it on screen. Lines without DisplayForTime close on Submit; lines with it close by a timer
 * in Update once fully typed. Each close path nulls currentEvent before calling CompleteEvent, so
 * a new line set during that call isn't cleared afterward. The bubble stays up without fading only
 * between matching Submit-closed lines of one speaker.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace GameScripts.EventManagers
{
    public class DialogManager : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private Transform dialogBox;

        [SerializeField]
        private Image dialogBoxImage;

        [SerializeField]
        private Text dialogText;

        private InputActions inputActions;

        [SerializeField]
        private Sprite dialogTalkImage;

        [SerializeField]
        private Sprite dialogThoughtImage;

        [SerializeField]
        private Sprite dialogShoutImage;

        [SerializeField]
        private Sprite dialogWhisperImage;

        private DialogEvent currentEvent;

        /// <summary>
        /// True only after the fade-in ends, so Submit is ignored until the bubble is fully shown.
        /// </summary>
        private bool isDialogBoxShowing;

        private bool isTextRendered;

        private Coroutine renderTextCoroutine;

        /// <summary>
        ///     The delay between rendered letters in seconds
        /// </summary>
        private float textSpeed = 0.25f;

        /// <summary>
        /// Recomputed on each use from the current screen size.
        /// </summary>
        private Rect screenRect => new Rect(0f, 0f, Screen.width, Screen.height);

        private void Awake()
        {
            inputActions = new InputActions();
            inputActions.UI.Submit.performed += Submit_performed;
        }

        public void DisplayDialog(DialogEvent dialogEvent)
        {
            var speed = DataManager.Instance.SystemDataStructure.GetTextSpeed();
            if (textSpeed != speed)
            {
                textSpeed = speed;
            }

            currentEvent = dialogEvent;
            // Reset so a reused event's timer and closing state start afresh.
            currentEvent.ClosingFlag = false;
            currentEvent.CurrentDisplayTime = 0f;
            // Sprite and text are set before placement; SetDialogBoxLocation then reads the flip
            // state left by earlier lines.
            SetDialogProperties();
            SetDialogBoxLocation();

            if (!isDialogBoxShowing)
            {
                StartCoroutine(UICommon.FadeCanvasIn(canvasGroup, () => { isDialogBoxShowing = true; }));
            }
        }

        /// <summary>
        /// Mirrors the bubble by negating its x scale, keeping the magnitude; the text gets the
        /// same sign at magnitude 1, and the layout's child alignment follows it: going from 1 to
        /// -1 gives text x -1 and LowerRight.
        /// </summary>
        private void FlipDialogBox()
        {
            var currentFlipState = dialogBoxImage.transform.localScale.x;
            var dialogBoxVerticalLayoutGroup = dialogBoxImage.GetComponent<VerticalLayoutGroup>();
            currentFlipState *= -1f;
            dialogText.transform.localScale = new Vector3(currentFlipState, 1f, 1f);
            if (currentFlipState > 0)
            {
                dialogBoxVerticalLayoutGroup.childAlignment = TextAnchor.LowerLeft;
            }
            else
            {
                dialogBoxVerticalLayoutGroup.childAlignment = TextAnchor.LowerRight;
            }

            dialogBoxImage.transform.localScale = new Vector3(currentFlipState, dialogBoxImage.transform.localScale.y,
                dialogBoxImage.transform.localScale.z);
        }

        private void OnDisable()
        {
            inputActions.Disable();
        }

        private void OnEnable()
        {
            inputActions.Enable();
        }

        private IEnumerator RenderText()
        {
            var waitTimer = new WaitForSeconds(textSpeed);
            foreach (var letter in currentEvent.Text)
            {
                dialogText.text += letter;
                yield return waitTimer;
            }

            // Setting the full string after the loop leaves the text exactly equal to the event's
            // text.
            dialogText.text = currentEvent.Text;
            TextRendered();
        }

        private void SetDialogBoxLocation()
        {
            var characterGameObject = GameObject.Find(currentEvent.Speaker);
            var character = characterGameObject.GetComponent<Character>();
            var currentFlipState = dialogBoxImage.transform.localScale.x;
            // Facing rule: for Behind and SystemDefault the bubble's x sign ends opposite to the
            // speaker's facing (negative when facing Right), for InFront it matches (positive when
            // facing Right); other values leave it as is.
            switch (currentEvent.DialogBubbleLocation)
            {
                case DialogBubbleLocation.SystemDefault:
                case DialogBubbleLocation.Behind:
                    if (character.FacingDirection == FacingDirection.Right && currentFlipState > 0 ||
                        character.FacingDirection == FacingDirection.Left && currentFlipState < 0)
                    {
                        FlipDialogBox();
                    }

                    break;
                case DialogBubbleLocation.InFront:
                    if (character.FacingDirection == FacingDirection.Right && currentFlipState < 0 ||
                        character.FacingDirection == FacingDirection.Left && currentFlipState > 0)
                    {
                        FlipDialogBox();
                    }

                    break;
            }

            var dialogPostion = characterGameObject.transform.Find("DialogPosition");
            var screenPoint = Camera.main.WorldToScreenPoint(dialogPostion.transform.position);
            //Spawn the dialog box.
            dialogBox.position = screenPoint;
            // If any of the four corners lies outside (0, 0) to (Screen.width, Screen.height), the
            // bubble is flipped once to open toward the other side; the check is not repeated
            // after the flip.
            var corners = new Vector3[4];
            dialogBox.GetComponent<RectTransform>().GetWorldCorners(corners);
            foreach (var corner in corners)
            {
                if (!screenRect.Contains(corner))
                {
                    FlipDialogBox();
                    break;
                }
            }
        }

        private void SetDialogProperties()
        {
            // Bubble types not listed keep the previous line's sprite.
            switch (currentEvent.SpeakerBubbleType)
            {
                case SpeakerBubbleType.Shout:
                    dialogBoxImage.sprite = dialogShoutImage;
                    break;
                case SpeakerBubbleType.Speech:
                    dialogBoxImage.sprite = dialogTalkImage;
                    break;
                case SpeakerBubbleType.Thought:
                    dialogBoxImage.sprite = dialogThoughtImage;
                    break;
                case SpeakerBubbleType.Whisper:
                    dialogBoxImage.sprite = dialogWhisperImage;
                    break;
            }

            dialogText.text = string.Empty;
            isTextRendered = false;
            // The voice clip, if any, plays while typing and is stopped in TextRendered.
            var character = GameObject.Find(currentEvent.Speaker ?? string.Empty).GetComponent<Character>();
            if (character != null && character.VoiceClip != null)
            {
                SoundManager.Instance.PlaySingle(character.VoiceClip, true);
            }

            renderTextCoroutine = StartCoroutine(RenderText());
        }

        private void Submit_performed(InputAction.CallbackContext obj)
        {
            // Timed lines ignore Submit entirely; only Update closes them.
            if (isDialogBoxShowing && currentEvent != null &&
                string.IsNullOrEmpty(currentEvent.DisplayForTime))
            {
                if (!isTextRendered)
                {
                    StopCoroutine(renderTextCoroutine);
                    renderTextCoroutine = null;
                    dialogText.text = currentEvent.Text;
                    TextRendered();
                }
                else
                {
                    var nextEvent = currentEvent.PeekNextEvent() as DialogEvent;
                    // Kept open only when the next event is a dialog line by the same speaker, not
                    // run in parallel, with the same bubble type and no timer; then the event
                    // completes without a fade and the next DisplayDialog finds isDialogBoxShowing
                    // still true, so it skips the fade-in.
                    if (nextEvent != null && nextEvent.Speaker == currentEvent.Speaker &&
                        nextEvent.RunInParallel == false &&
                        nextEvent.SpeakerBubbleType == currentEvent.SpeakerBubbleType &&
                        string.IsNullOrEmpty(nextEvent.DisplayForTime))
                    {
                        var tempCurrentEvent = currentEvent;
                        currentEvent = null;
                        tempCurrentEvent.CompleteEvent();
                    }
                    else
                    {
                        // Cleared before the fade so further presses during the fade-out are
                        // ignored.
                        isDialogBoxShowing = false;
                        StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, () =>
                        {
                            dialogText.text = string.Empty;
                            var tempCurrentEvent = currentEvent;
                            currentEvent = null;
                            tempCurrentEvent.CompleteEvent();
                        }));
                    }
                }
            }
        }

        private void TextRendered()
        {
            isTextRendered = true;
            SoundManager.Instance.StopSingle();
        }

        private void Update()
        {
            if (currentEvent != null)
            {
                // With FollowSpeaker set the bubble is repositioned, and re-mirrored, every frame.
                if (currentEvent.FollowSpeaker)
                {
                    SetDialogBoxLocation();
                }

                // The timer counts only after the text is fully typed: DisplayForTime "00:00:03"
                // parses to 3 seconds, so the bubble starts fading 3 s after the last letter.
                // ClosingFlag stops this from restarting the fade on later frames.
                if (!string.IsNullOrEmpty(currentEvent.DisplayForTime) && !currentEvent.ClosingFlag && isTextRendered)
                {
                    currentEvent.CurrentDisplayTime += Time.deltaTime;
                    if (currentEvent.CurrentDisplayTime >= TimeSpan.Parse(currentEvent.DisplayForTime).TotalSeconds)
                    {
                        currentEvent.ClosingFlag = true;
                        isDialogBoxShowing = false;
                        isTextRendered = false;
                        StartCoroutine(UICommon.FadeCanvasOut(canvasGroup, () =>
                        {
                            dialogText.text = string.Empty;
                            var tempCurrentEvent = currentEvent;
                            currentEvent = null;
                            tempCurrentEvent.CompleteEvent();
                        }));
                    }
                }
            }
        }
    }
}
