/*
 * Forwards UI actions to the persistent TransitionManager.Instance. Its StartGame also resets game
 * data and starts the town music before loading, which TransitionManager.StartGame does not.
 */
using UnityEngine;

public class TransitionProxy : MonoBehaviour
{
    public void QuitGame()
    {
        TransitionManager.Instance.QuitGame();
    }

    public void ReturnToTitle()
    {
        TransitionManager.Instance.LoadLevel("Title", ScreenTransitionType.Fade);
    }

    public void ShowDisclaimer()
    {
        TransitionManager.Instance.LoadLevel("DisclaimerScene", ScreenTransitionType.Fade);
    }

    public void StartGame()
    {
        // Cleared before loading so the new game starts from fresh data.
        DataManager.Instance.ResetData();
        SoundManager.Instance.ChangeMusic(Resources.Load<AudioClip>("Sound/Music/ED_-_Town2"), 1);
        TransitionManager.Instance.LoadLevel("GalanorVillage", ScreenTransitionType.Fade);
    }
}
