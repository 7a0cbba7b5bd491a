/// <summary>
/// Names the two camera follower changes: start following or stop following.
/// </summary>
public enum CameraChangeFollowerEventType
{
    StartFollowing,
    StopFollowing
}
