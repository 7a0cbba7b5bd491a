/*
 * Switches the DayNightManager to day or night according to DayNightChangeType, then completes in
 * the same call.
 */
using GameScripts.EventManagers;

public class DayNightEvent : BaseEvent{
    public DayNightChangeType DayNightChangeType;

    public override string EventType => "Day - Night Change";

    public override void ProcessEvent() {
        DayNightManager dayNightManager = FindObjectOfType<DayNightManager>();
        // A value matching neither case changes nothing, but the event still completes.
        switch (this.DayNightChangeType) {
            case DayNightChangeType.ChangeDay:
                dayNightManager.ChangeDay();
                break;
            
            case DayNightChangeType.ChangeNight:
                dayNightManager.ChangeNight();
                break;
        }
        CompleteEvent();
    }
}
