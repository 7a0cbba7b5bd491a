/*
 * Persistent singleton that moves the player between maps and scenes behind screen transition
 * animations. ChangeMap stores the event, then either moves within the scene through DelayLoadMap
 * or loads a scene through DelayLoadLevel. After a load, the sceneLoaded handler rebuilds scene
 * references and resumes DelayLoadMap for the stored event. Both paths end by setting
 * completeTransitionAnimation, so Update waits CompleteTransitionDelayTime and plays the matching
 * end animation. That animation's finish callback restores movement and completes the stored
 * event.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameScripts.EventManagers;

public class TransitionManager : MonoBehaviour
{
    private AnimationCallback animationCallback;
    private CameraBoundaryUpdater cameraBoundaryUpdater;
    private OSCManager oscManager => OSCManager.Instance;
    /// <summary>
    /// Set true to start the countdown in Update toward the end animation.
    /// </summary>
    private bool completeTransitionAnimation = false;
    public float CompleteTransitionDelayTime = 0.75f;
    private float completeTransitionDelayTimer = 0f;
    /// <summary>
    /// Survives a scene load so the move can finish in the new scene; cleared once completed.
    /// </summary>
    public ChangeMapEvent CurrentChangeMapEvent = null;

    public static TransitionManager Instance;
    private GameObject parallaxBGs;
    private Player player => Player.Instance;
    public GameObject RadialWipeObject;


    private bool startAnimationPlayed = false;
    public float transitionDelayTime = 1f;
    private FacingDirection playerDirection;
    private Animator transitionsAnimator;

    void Awake()
    {
        // The first instance persists across loads; any later copy, such as one in a reloaded
        // scene, destroys itself.
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;

            if (SceneManager.GetActiveScene().name == "Title")
            {
                var overlay = GameObjectExtensions.FindExt("/TransitionManager/Transitions/ScreenOverlay");
                overlay.SetActive(true);
            }
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
    private void AnimationCompleted()
    {
        // While the player is running events, movement is left denied.
        if (player != null && !player.ExecutingEvents)
        {
            player.AllowMovement();
        }

        if (CurrentChangeMapEvent != null)
        {
            CurrentChangeMapEvent.CompleteEvent();
            CurrentChangeMapEvent = null;
        }

        // StopAnimation subscribes on every end animation, so unsubscribing here keeps the handler
        // from firing several times per animation.
        animationCallback.AnimationFinishedCallback -= AnimationCompleted;
    }

    public void ChangeMap(ChangeMapEvent changeMapEvent)
    {
        var currentSceneName = SceneManager.GetActiveScene().name;
        CurrentChangeMapEvent = changeMapEvent;
        // Captured before the move so DelayLoadMap can restore the facing afterwards.
        playerDirection = player.FacingDirection;

        // Old music stops now; the new clip starts only after the player has been placed in
        // DelayLoadMap.
        if (changeMapEvent.NewBGMusic != null)
        {
            SoundManager.Instance.StopMusic();
        }

        // An empty name or the current scene's name means a move within this scene.
        if (string.IsNullOrEmpty(changeMapEvent.NewSceneName) || changeMapEvent.NewSceneName.Equals(currentSceneName))
        {
            StartCoroutine(DelayLoadMap(changeMapEvent));
        }
        else
        {
            StartCoroutine(DelayLoadLevel(changeMapEvent.NewSceneName, changeMapEvent.ScreenTransitionType));
        }
    }

    System.Collections.IEnumerator DelayLoadLevel(string sceneName, ScreenTransitionType transitionType)
    {
        oscManager?.HideAllControls();
        StartAnimation(transitionType);
        if (player != null)
        {
            playerDirection = player.FacingDirection;
        }
        else
        {
            playerDirection = FacingDirection.Left;
        }
        // Waits transitionDelayTime (1 second by default) so the start animation covers the screen
        // before loading.
        yield return new WaitForSeconds(transitionDelayTime);

        // Subscribed just before loading; the handler removes itself, so it runs for this load
        // only.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        SceneManager.LoadScene(sceneName);
    }

    System.Collections.IEnumerator DelayLoadMap(ChangeMapEvent changeMapEvent)
    {
        oscManager?.HideAllControls();
        StartAnimation(changeMapEvent.ScreenTransitionType);
        player?.DenyMovement();

        // A fixed half second here, separate from transitionDelayTime.
        yield return new WaitForSeconds(0.5f);

        // Backgrounds and camera bounds are only changed when the main camera has a
        // CameraBoundaryUpdater, as found by RebuildReferences.
        if (cameraBoundaryUpdater != null)
        {
            //if we are going to a different map, remove current background objects
            cameraBoundaryUpdater.CurrentParallaxBGs.Clear();
            // DestroyImmediate is needed so childCount falls inside the loop; a deferred Destroy
            // would leave it unchanged and never exit.
            while (parallaxBGs.transform.childCount > 0)
            {
                DestroyImmediate(parallaxBGs.transform.GetChild(0).gameObject);
            }

            //check for additional backgrounds
            if (changeMapEvent.ShowBackground && changeMapEvent.ParallaxBackgrounds != null && changeMapEvent.ParallaxBackgrounds.Count > 0)
            {
                foreach (var parallaxBackground in changeMapEvent.ParallaxBackgrounds)
                {
                    //if this world has a parallax background, add that now
                    if (parallaxBGs.transform.Find($"{parallaxBackground.name}(Clone)") == null)
                    {
                        var instance = Instantiate(parallaxBackground, parallaxBGs.transform.position, Quaternion.identity);

                        instance.transform.SetParent(parallaxBGs.transform);
                        cameraBoundaryUpdater.CurrentParallaxBGs.Add(new ParallaxState() { ParallaxObjectName = parallaxBackground.name });
                    }
                }
            }

            cameraBoundaryUpdater.UpdateCameraBounds(changeMapEvent.NewMapName, changeMapEvent.NewGridName);
        }
        
        // GameObject.Find only sees active objects; a child named WarpPoint, if present, is used
        // as the exact spot.
        var newLocation = GameObject.Find(changeMapEvent.WarpToObjectName);

        if (newLocation != null)
        {
            if (newLocation.transform.Find("WarpPoint"))
            {
                newLocation = newLocation.transform.Find("WarpPoint").gameObject;
            }

            player.transform.position = new Vector3(newLocation.transform.position.x + changeMapEvent.PlayerChange.x, newLocation.transform.position.y + changeMapEvent.PlayerChange.y, player.transform.position.z);
        }
        else
        {
            player.transform.position = new Vector3(player.transform.position.x + changeMapEvent.PlayerChange.x, player.transform.position.y + changeMapEvent.PlayerChange.y, player.transform.position.z);
        }

        if (player != null)
        {
            // Restores the facing captured before the transition.
            player.FacingDirection = playerDirection;
        }

        if (changeMapEvent.NewBGMusic != null)
        {
            SoundManager.Instance.ChangeMusic(changeMapEvent.NewBGMusic);
        }

        // With no transition there is no end animation to wait for, so the event completes right
        // away and is let go, so a later scene load does not apply it again.
        if (changeMapEvent.ScreenTransitionType != ScreenTransitionType.None)
        {
            completeTransitionAnimation = true;
        }
        else
        {
            CurrentChangeMapEvent = null;
            changeMapEvent.CompleteEvent();
        }
    }

    /// <summary>
    /// Scene load with no ChangeMapEvent; if none is pending after the load, Update ends it with
    /// the Fade animation.
    /// </summary>
    public void LoadLevel(string sceneName, ScreenTransitionType transitionType)
    {
        if (player != null)
        {
            this.playerDirection = player.FacingDirection;
        }
        else 
        {
            this.playerDirection = FacingDirection.Left;
        }

        

        StartCoroutine(DelayLoadLevel(sceneName, transitionType));
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Must run after every load because the camera and ParallaxBackgrounds object belong to the
    /// scene, while Transitions is a child of this persistent object.
    /// </summary>
    public void RebuildReferences()
    {
        cameraBoundaryUpdater = Camera.main.GetComponent<CameraBoundaryUpdater>();
        parallaxBGs = GameObject.Find("ParallaxBackgrounds");
        
        var transitions = transform.Find("Transitions");
        transitionsAnimator = transitions.GetComponent<Animator>();
        animationCallback = transitions.GetComponent<AnimationCallback>();
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        RebuildReferences();

        if (scene.name == "Title")
        {
            // Returning to the title resets game data and all audio, starts the title music and
            // calls ChangeDay.
            DataManager.Instance.ResetData();
            SoundManager.Instance.StopAll();
            SoundManager.Instance.ChangeMusic(Resources.Load<AudioClip>("Sound/Music/Title"), 1);
            FindObjectOfType<DayNightManager>().ChangeDay();
        }

        // Turning the object off and on makes Unity run its components' OnDisable and OnEnable
        // again.
        RadialWipeObject.SetActive(false);
        RadialWipeObject.SetActive(true);

        // Applies persisted enabled states to objects in the new scene; names not found are
        // skipped.
        UpdateSceneObjects();

        if (CurrentChangeMapEvent != null)
        {
            // StartAnimation inside DelayLoadMap does nothing here because startAnimationPlayed is
            // still true from before the load.
            StartCoroutine(DelayLoadMap(CurrentChangeMapEvent));
        }
        else
        {
            completeTransitionAnimation = true;
        }

        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void Start()
    {
        RebuildReferences();
        // On the first scene this triggers the Fade end animation after the usual delay, since no
        // event is pending.
        completeTransitionAnimation = true;
    }

    private void StartAnimation(ScreenTransitionType transitionType)
    {
        // A start already played blocks another until StopAnimation clears the flag; None plays
        // nothing.
        if (!startAnimationPlayed && transitionType != ScreenTransitionType.None)
        {
            startAnimationPlayed = true;

            if (transitionType == ScreenTransitionType.Fade)
            {
                transitionsAnimator.Play("FadeStart");
            }
            else if (transitionType == ScreenTransitionType.FadeQuick)
            {
                transitionsAnimator.Play("FadeQuickStart");
            }
            else if (transitionType == ScreenTransitionType.Wipe)
            {
                transitionsAnimator.Play("CircleWipeStart");
            }
            else if (transitionType == ScreenTransitionType.Radial)
            {
                transitionsAnimator.Play("RadialWipeStart");
            }
            else if (transitionType == ScreenTransitionType.RadialMask)
            {
                transitionsAnimator.Play("RadialMaskStart");
            }
        }
    }

    public void StartGame()
    {
        this.LoadLevel("GalanorVillage", ScreenTransitionType.Fade);
    }

    private void StopAnimation(ScreenTransitionType transitionType)
    {
        if (transitionType != ScreenTransitionType.None)
        {
            startAnimationPlayed = false;

            // Removed again by AnimationCompleted.
            animationCallback.AnimationFinishedCallback += AnimationCompleted;

            if (transitionType == ScreenTransitionType.Fade)
            {
                transitionsAnimator.Play("FadeEnd");
            }
            else if (transitionType == ScreenTransitionType.FadeQuick)
            {
                transitionsAnimator.Play("FadeQuickEnd");
            }
            else if (transitionType == ScreenTransitionType.Wipe)
            {
                transitionsAnimator.Play("CircleWipeEnd");
            }
            else if (transitionType == ScreenTransitionType.Radial)
            {
                transitionsAnimator.Play("RadialWipeEnd");
            }
            else if (transitionType == ScreenTransitionType.RadialMask)
            {
                transitionsAnimator.Play("RadialMaskEnd");
            }
        }
    }

    private void Update()
    {
        if (completeTransitionAnimation == true)
        {
            //we need a delay to wait for the screen to fade out
            completeTransitionDelayTimer += Time.deltaTime;

            // With the default 0.75 seconds, this runs about 45 frames at 60 frames per second
            // after the flag is set.
            if (completeTransitionDelayTimer >= CompleteTransitionDelayTime)
            {
                completeTransitionAnimation = false;
                completeTransitionDelayTimer = 0f;

                if (CurrentChangeMapEvent != null)
                {
                    StopAnimation(CurrentChangeMapEvent.ScreenTransitionType);
                }
                else
                {
                    // Loads without a map event always end with the Fade animation.
                    StopAnimation(ScreenTransitionType.Fade);
                }
            }
        }
    }

    private void UpdateSceneObjects()
    {
        foreach(var objectState in DataManager.Instance.ObjectStateDataStructure)
        {
            var sceneObject = GameObjectExtensions.FindExt(objectState.Value.ObjectName);

            if (sceneObject is null)
            {
                continue;
            }

            sceneObject.SetActiveRecursivelyExt(objectState.Value.Enabled);
        }
    }
}
