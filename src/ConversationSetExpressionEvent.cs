/*
 * Carries a character name, an expression and arm changes. ProcessEvent hands the event to
 * ConversationManager.SetCharacterExpression without completing it itself.
 */
using GameScripts.EventManagers;

public class ConversationSetExpressionEvent : BaseEvent{

    public string Character;

    public string Expression;

    public string LeftArmChange;

    public string RightArmChange;

    public override string EventType => "Conversation - Set Expression";
    
    public override void ProcessEvent() {
        FindObjectOfType<ConversationManager>().SetCharacterExpression(this);
    }
}
