/*
 * Switches between day and night by setting a post-processing Volume's weight to 0 or 1 and
 * storing the same value in DataManager.CurrentDayNightState; Update copies that stored state back
 * onto the volume whenever they differ.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace GameScripts.EventManagers
{
    public class DayNightManager : MonoBehaviour
    {
        [SerializeField]
        private Volume globalVolume;

        public void ChangeDay()
        {
            globalVolume.weight = 0;
            DataManager.Instance.CurrentDayNightState = 0;
        }

        public void ChangeNight()
        {
            globalVolume.weight = 1;
            DataManager.Instance.CurrentDayNightState = 1;
        }

        private void Update()
        {
            if (globalVolume.weight != DataManager.Instance.CurrentDayNightState)
            {
                globalVolume.weight = DataManager.Instance.CurrentDayNightState;
            }
        }
    }
}
