/*
 * Opens the help or credits screen on one canvas group and closes it on the Cancel action, whose
 * handler is enabled only while a screen is open. Each opening records the selected UI element and
 * Dismiss restores it. Screens opened through DisplayMenuHelpScreen appear at once at full alpha
 * and, on dismissal, hide at once and hand back to MenuManager.ReturnToInGameMenu; the others fade
 * in and out.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace GameScripts.EventManagers
{
    public class HelpManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject creditsScreen;

        private GameObject formerlySelectedInGameMenuItem;

        [SerializeField]
        private CanvasGroup helpCanvasGroup;

        [SerializeField]
        private GameObject helpScreen;

        private InputActions inputActions;

        /// <summary>
        /// Chooses between the instant hand-back to the in-game menu and the fade-out in Dismiss.
        /// </summary>
        private bool loadedFromInGameMenu;

        /// <summary>
        /// Taken from the same GameObject in Awake.
        /// </summary>
        private MenuManager menuManager;

        private bool isHelpCanvasShowing => helpCanvasGroup.alpha == 1f;

        private OSCManager oscManager => OSCManager.Instance;

        private void Awake()
        {
            inputActions = new InputActions();
            inputActions.UI.Cancel.performed += Dismiss;
            menuManager = GetComponent<MenuManager>();
        }

        private void Dismiss(InputAction.CallbackContext obj)
        {
            // Runs only while either screen is active; both are turned off whichever was shown.
            if (helpScreen.activeInHierarchy || creditsScreen.activeInHierarchy)
            {
                EventSystem.current.SetSelectedGameObject(formerlySelectedInGameMenuItem);
                // Disabled here, so Cancel is not handled again until a Display method enables it.
                inputActions.Disable();
                if (loadedFromInGameMenu)
                {
                    helpScreen.SetActive(false);
                    creditsScreen.SetActive(false);
                    helpCanvasGroup.alpha = 0f;
                    menuManager.ReturnToInGameMenu();
                }
                else
                {
                    StartCoroutine(UICommon.FadeCanvasOut(helpCanvasGroup, () =>
                    {
                        helpScreen.SetActive(false);
                        creditsScreen.SetActive(false);
                    }));
                }
            }
        }

        public void DisplayHelpScreen()
        {
            // Guarded by canvas alpha; DisplayMenuHelpScreen guards on the help screen being
            // active instead.
            if (!isHelpCanvasShowing)
            {
                loadedFromInGameMenu = false;
                formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(helpCanvasGroup.gameObject);
                inputActions.Enable();
                helpScreen.SetActive(true);
                StartCoroutine(UICommon.FadeCanvasIn(helpCanvasGroup));
            }
        }

        public void DisplayCreditsScreen()
        {
            if (!isHelpCanvasShowing)
            {
                loadedFromInGameMenu = false;
                formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(helpCanvasGroup.gameObject);
                inputActions.Enable();
                creditsScreen.SetActive(true);
                StartCoroutine(UICommon.FadeCanvasIn(helpCanvasGroup));
            }
        }

        public void DisplayMenuHelpScreen()
        {
            if (!helpScreen.activeInHierarchy)
            {
                loadedFromInGameMenu = true;
                formerlySelectedInGameMenuItem = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(helpCanvasGroup.gameObject);
                inputActions.Enable();
                // Shown at full alpha without a fade, matching the instant hide in Dismiss.
                helpCanvasGroup.alpha = 1f;
                helpScreen.SetActive(true);
            }
        }

        private void OnDisable()
        {
            inputActions?.Disable();
        }

        private void OnEnable()
        {
            inputActions?.Enable();
        }
    }
}
