/*
 * Event that points the Cinemachine virtual camera at a fixed scene path to follow a target, or
 * clears its follow target and disables it. It then raises completion.
 */
using System;
using Cinemachine;
using UnityEngine;

public class CameraChangeFollower : BaseEvent {

    public CameraChangeFollowerEventType CameraChangeFollowerEventType;
    public string TargetPath = string.Empty;

    public override string EventType => "Camera - Change Follower";

    public override void ProcessEvent() {
        // A value matching neither case does nothing, but the event still completes.
        if (this.CameraChangeFollowerEventType == CameraChangeFollowerEventType.StartFollowing) {
            StartFollowing();
        } else if (this.CameraChangeFollowerEventType == CameraChangeFollowerEventType.StopFollowing) {
            StopFollowing();
        }

        CompleteEvent();
    }

    private void StartFollowing() {
        var virtualCamera = GameObjectExtensions.FindExt("/Cameras/Main Camera/CM vcam1").GetComponent<CinemachineVirtualCamera>();
        // Looks up the target. If it is missing, the error below names the path.
        var target = GameObjectExtensions.FindExt(this.TargetPath)?.transform;
        if (target != null) {
            virtualCamera.Follow = target;
            virtualCamera.enabled = true;
        } else {
            // The throw leaves ProcessEvent before CompleteEvent, so the event does not complete.
            throw new Exception("Could not find target:" + this.TargetPath + " to follow!");
        }
    }
    
    private void StopFollowing() {
        var virtualCamera = GameObjectExtensions.FindExt("/Cameras/Main Camera/CM vcam1").GetComponent<CinemachineVirtualCamera>();
        // Clearing Follow and disabling the camera undoes both steps of StartFollowing.
        virtualCamera.Follow = null;
        virtualCamera.enabled = false;
    }
}
