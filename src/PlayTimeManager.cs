/*
 * Keeps the on-screen play time ticking and times delay events. While IncrementTimer is set, a
 * coroutine adds one second per second to the saved play time in DataManager and shows it;
 * UpdatePlayTimer starts or stops that coroutine whenever the flag changes. Only one delay event
 * is held at a time, and it finishes either after its DelayTime or once no movement events remain.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayTimeManager : MonoBehaviour
{
    public Text TimerText;

    private DelayEvent currentDelayEvent = null;
    private float currentDelayTime = 0f;
    public TimeSpan CurrentPlayTime;
    public Coroutine CurrentTimerRoutine;

    /// <summary>
    /// Serialized, so the timer can be switched on from the inspector as well as through
    /// StartTimer.
    /// </summary>
    [SerializeField]
    private bool IncrementTimer;

    public void Awake()
    {
        TimerText.text = string.Empty;
    }
    
    private IEnumerator PlayTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            // Reads and writes the saved value on each tick, so changes made elsewhere to
            // PlayerData.PlayTime are kept.
            CurrentPlayTime = DataManager.Instance.PlayerData.PlayTime;
            CurrentPlayTime = CurrentPlayTime.Add(new TimeSpan(0, 0, 1));

            // Whole days are counted into the hours, e.g. 25:00:00.
            TimerText.text = $"{(int)CurrentPlayTime.TotalHours:00}:{CurrentPlayTime:mm\\:ss}";

            DataManager.Instance.PlayerData.PlayTime = CurrentPlayTime;
        }
    }

    public void RunDelayEvent(DelayEvent delayEvent)
    {
        // A new delay completes any pending one at once before taking its place.
        if (currentDelayEvent != null)
        {
            currentDelayEvent.CompleteEvent();
            currentDelayEvent = null;
        }

        currentDelayEvent = delayEvent;
        currentDelayTime = 0;
    }

    public void StartTimer()
    {
        IncrementTimer = true;
    }

    public void StopTimer()
    {
        IncrementTimer = false;
    }

    public void Update()
    {
        UpdatePlayTimer();
        UpdateDelayEvent();
    }

    private void UpdateDelayEvent()
    {
        if (currentDelayEvent != null)
        {
            if (currentDelayEvent.WaitForMovementToStop)
            {   
                // In this mode the delay finishes only when MovementManager's queue is empty, and
                // DelayTime is ignored.
                if (FindObjectOfType<MovementManager>().EventsToRun.Count == 0)
                {
                    // Cleared before CompleteEvent, so a delay that the chain starts from inside
                    // it is not wiped.
                    var finishedDelayEvent = currentDelayEvent;
                    currentDelayEvent = null;
                    finishedDelayEvent.CompleteEvent();
                }
            }
            else
            {
                currentDelayTime += Time.deltaTime;

                // DelayTime is parsed as a TimeSpan on every frame, so "00:00:02" finishes after
                // two seconds of accumulated frame time.
                if (currentDelayTime >= TimeSpan.Parse(currentDelayEvent.DelayTime).TotalSeconds)
                {
                    currentDelayTime = 0;
                    var finishedDelayEvent = currentDelayEvent;
                    currentDelayEvent = null;
                    finishedDelayEvent.CompleteEvent();
                }
            }
        }
    }

    private void UpdatePlayTimer()
    {
        if (IncrementTimer && CurrentTimerRoutine == null)
        {
            CurrentTimerRoutine = StartCoroutine(PlayTimer());
        }
        else if (!IncrementTimer && CurrentTimerRoutine != null)
        {
            // Stopping discards the second in progress, so a restart waits a full second again.
            StopCoroutine(CurrentTimerRoutine);
            CurrentTimerRoutine = null;
        }
    }
}
