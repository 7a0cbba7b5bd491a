using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Converts Input System callbacks into flags and integer directions the player states read.
/// </summary>
public class PlayerInputHandler: MonoBehaviour, InputActions.IPlayerActions
{
    private OSCManager oscManager => OSCManager.Instance;

    [SerializeField]
    public bool DiscardPlayerInput
    {
        get => discardPlayerInput;
        // Changing the discard flag clears every pressed flag, so a held button does not carry
        // over.
        set
        {
            discardPlayerInput = value;
            RunPressed = false;
            InteractPressed = false;
            JumpPressed = false;
        }
    }

    private bool discardPlayerInput;

    // This is the raw x and y inputs from the player (from HID)
    [SerializeField]
    public Vector2 RawMovementInput;

    // The normalized x input from the player
    [SerializeField]
    public int NormalizedInputX;

    // The normalized y input from the player
    [SerializeField]
    public int NormalizedInputY;

    // Bool used for jumps, mainly done to decouple logic between controls and player logic
    [SerializeField]
    public bool JumpPressed;

    // Bool used for running, mainly done to decouple logic between controls and player logic
    [SerializeField]
    public bool RunPressed;

    [SerializeField]
    public bool InteractPressed;

    private void Awake() {
        DiscardPlayerInput = false;
    }

    public void OnDebug(InputAction.CallbackContext context)
    {
        DebugManager.Instance.ShowHideDebugScreen();
    }

    public void OnInteract(InputAction.CallbackContext context)
    {
        if (context.started && !discardPlayerInput) {
            // Pressed flags follow started and canceled; a performed phase leaves them as they
            // are, and a press while input is discarded sets nothing.
            InteractPressed = true;
        } else if (context.canceled) {
            InteractPressed = false;
        }
    }

    public void OnJump(InputAction.CallbackContext context)
    {
        if (context.started && !discardPlayerInput) {
            JumpPressed = true;
        } else if (context.canceled) {
            JumpPressed = false;
        }
    }

    public void OnMenu(InputAction.CallbackContext context)
    {
        FindObjectOfType<MenuManager>().DisplayMenu();
    }

    // Handles player movement input
    public void OnMovement(InputAction.CallbackContext context)
    {
        RawMovementInput = context.ReadValue<Vector2>();
        // Normalizing the X-only vector gives -1, 0 or 1, e.g. raw (0.3, 0.9) gives X 1 and Y 1.
        NormalizedInputX = (int)(RawMovementInput * Vector2.right).normalized.x;
        NormalizedInputY = (int)(RawMovementInput * Vector2.up).normalized.y;
    }

    public void OnRunCancel(InputAction.CallbackContext context)
    {
        if (context.started && !discardPlayerInput) {
            RunPressed = true;
        } else if (context.canceled) {
            RunPressed = false;
        }
    }

    /// <summary>
    /// Jump is consumed once it has been used, so holding the button does not jump again.
    /// </summary>
    public void UseJumpInput() => JumpPressed = false;

    // Update is called once per frame
    void Update()
    {
    }
}
