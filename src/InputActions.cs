/*
 * Builds the game's two keyboard action maps in code and gives typed access to them. The
 * constructor creates the maps and binds each action; Enable and Disable switch both maps
 * together. PlayerActions and UIActions are thin structs that read the actions off the wrapper, so
 * copies of them share its state. SetCallbacks keeps one receiver on the wrapper and moves every
 * subscription from the old receiver to the new one.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions: the Player map (movement, jump, interact, run, menu, debug) and the
/// UI map (submit, cancel), bound to the keyboard.
/// </summary>
public class InputActions
{
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_Movement;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Interact;
    private readonly InputAction m_Player_RunCancel;
    private readonly InputAction m_Player_Menu;
    private readonly InputAction m_Player_Debug;
    /// <summary>
    /// The receiver whose methods are subscribed now; kept on the wrapper rather than the struct so
    /// every PlayerActions copy sees the same one.
    /// </summary>
    private IPlayerActions m_PlayerActionsCallbackInterface;

    private readonly InputActionMap m_UI;
    private readonly InputAction m_UI_Submit;
    private readonly InputAction m_UI_Cancel;

    public InputActions()
    {
        // Player
        m_Player = new InputActionMap("Player");
        // A Value action whose 2DVector composite combines the four arrow keys into one Vector2
        // reading.
        m_Player_Movement = m_Player.AddAction("Movement", InputActionType.Value);
        m_Player_Movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow")
            .With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow")
            .With("Right", "<Keyboard>/rightArrow");
        // Each button has exactly one keyboard binding given at creation.
        m_Player_Jump = m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player_Interact = m_Player.AddAction("Interact", InputActionType.Button, "<Keyboard>/z");
        m_Player_RunCancel = m_Player.AddAction("RunCancel", InputActionType.Button, "<Keyboard>/x");
        m_Player_Menu = m_Player.AddAction("Menu", InputActionType.Button, "<Keyboard>/m");
        m_Player_Debug = m_Player.AddAction("Debug", InputActionType.Button, "<Keyboard>/f1");

        // UI
        m_UI = new InputActionMap("UI");
        // The UI map has no callback interface; its actions are read through UIActions.
        m_UI_Submit = m_UI.AddAction("Submit", InputActionType.Button, "<Keyboard>/enter");
        m_UI_Cancel = m_UI.AddAction("Cancel", InputActionType.Button, "<Keyboard>/escape");
    }

    /// <summary>
    /// Input System actions stay disabled after creation, so nothing fires until Enable is called.
    /// </summary>
    public void Enable()
    {
        m_Player.Enable();
        m_UI.Enable();
    }

    /// <summary>
    /// Disables both maps together.
    /// </summary>
    public void Disable()
    {
        m_Player.Disable();
        m_UI.Disable();
    }

    // Player
    public struct PlayerActions
    {
        private InputActions m_Wrapper;
        /// <summary>
        /// The struct only holds the wrapper reference; its properties read the wrapper's fields
        /// each time.
        /// </summary>
        public PlayerActions(InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @Movement => m_Wrapper.m_Player_Movement;
        public InputAction @Jump => m_Wrapper.m_Player_Jump;
        public InputAction @Interact => m_Wrapper.m_Player_Interact;
        public InputAction @RunCancel => m_Wrapper.m_Player_RunCancel;
        public InputAction @Menu => m_Wrapper.m_Player_Menu;
        public InputAction @Debug => m_Wrapper.m_Player_Debug;
        /// <summary>
        /// Switches the Player map alone, leaving the UI map as it is.
        /// </summary>
        public void Enable() { m_Wrapper.m_Player.Enable(); }
        public void Disable() { m_Wrapper.m_Player.Disable(); }

        /// <summary>
        /// Unsubscribes the previous receiver from the started, performed and canceled phases of
        /// all six actions, then subscribes the new one; null only removes, and passing the same
        /// receiver again leaves one subscription, not two.
        /// </summary>
        public void SetCallbacks(IPlayerActions instance)
        {
            if (m_Wrapper.m_PlayerActionsCallbackInterface != null)
            {
                var previous = m_Wrapper.m_PlayerActionsCallbackInterface;
                @Movement.started -= previous.OnMovement;
                @Movement.performed -= previous.OnMovement;
                @Movement.canceled -= previous.OnMovement;
                @Jump.started -= previous.OnJump;
                @Jump.performed -= previous.OnJump;
                @Jump.canceled -= previous.OnJump;
                @Interact.started -= previous.OnInteract;
                @Interact.performed -= previous.OnInteract;
                @Interact.canceled -= previous.OnInteract;
                @RunCancel.started -= previous.OnRunCancel;
                @RunCancel.performed -= previous.OnRunCancel;
                @RunCancel.canceled -= previous.OnRunCancel;
                @Menu.started -= previous.OnMenu;
                @Menu.performed -= previous.OnMenu;
                @Menu.canceled -= previous.OnMenu;
                @Debug.started -= previous.OnDebug;
                @Debug.performed -= previous.OnDebug;
                @Debug.canceled -= previous.OnDebug;
            }
            m_Wrapper.m_PlayerActionsCallbackInterface = instance;
            if (instance != null)
            {
                // Each handler gets all three phases, so it must check the context phase itself,
                // e.g. to act only on performed.
                @Movement.started += instance.OnMovement;
                @Movement.performed += instance.OnMovement;
                @Movement.canceled += instance.OnMovement;
                @Jump.started += instance.OnJump;
                @Jump.performed += instance.OnJump;
                @Jump.canceled += instance.OnJump;
                @Interact.started += instance.OnInteract;
                @Interact.performed += instance.OnInteract;
                @Interact.canceled += instance.OnInteract;
                @RunCancel.started += instance.OnRunCancel;
                @RunCancel.performed += instance.OnRunCancel;
                @RunCancel.canceled += instance.OnRunCancel;
                @Menu.started += instance.OnMenu;
                @Menu.performed += instance.OnMenu;
                @Menu.canceled += instance.OnMenu;
                @Debug.started += instance.OnDebug;
                @Debug.performed += instance.OnDebug;
                @Debug.canceled += instance.OnDebug;
            }
        }
    }
    /// <summary>
    /// A new struct on each access; it holds nothing of its own, so this costs nothing and loses no
    /// state.
    /// </summary>
    public PlayerActions @Player => new PlayerActions(this);

    // UI
    public struct UIActions
    {
        private InputActions m_Wrapper;
        public UIActions(InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @Submit => m_Wrapper.m_UI_Submit;
        public InputAction @Cancel => m_Wrapper.m_UI_Cancel;
    }
    public UIActions @UI => new UIActions(this);

    /// <summary>
    /// Callback receiver for SetCallbacks, one method per Player action, each taking the callback
    /// context.
    /// </summary>
    public interface IPlayerActions
    {
        void OnMovement(InputAction.CallbackContext context);
        void OnJump(InputAction.CallbackContext context);
        void OnInteract(InputAction.CallbackContext context);
        void OnRunCancel(InputAction.CallbackContext context);
        void OnMenu(InputAction.CallbackContext context);
        void OnDebug(InputAction.CallbackContext context);
    }
}
