/*
 * Serialized description of a map change: target scene, map, grid, warp object, player offset,
 * transition, music and parallax backgrounds. ProcessEvent passes the whole event to
 * TransitionManager.ChangeMap and does not raise completion itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When this event is processed, the user will change locations.
/// </summary>
[Serializable]
public class ChangeMapEvent : BaseEvent{

    [SerializeField] public string NewSceneName;
    [SerializeField] public string NewMapName;
    [SerializeField] public Vector3 PlayerChange;
    [SerializeField] public string NewGridName;
    [SerializeField] public string WarpToObjectName;
    [SerializeField] public ScreenTransitionType ScreenTransitionType;
    [SerializeField] public bool ShowBackground;
    [SerializeField] public AudioClip NewBGMusic;
    [SerializeField] public List<GameObject> ParallaxBackgrounds;

    public override string EventType => "Change Map";

    public override void ProcessEvent(){
        FindObjectOfType<TransitionManager>().ChangeMap(this);
    }
}
