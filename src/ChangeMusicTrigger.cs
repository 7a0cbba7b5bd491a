/*
 * Switches background music to NewTrack when a Player-tagged collider enters this 2D trigger.
 */
using UnityEngine;

public class ChangeMusicTrigger : MonoBehaviour
{
    public AudioClip NewTrack;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
            if (NewTrack != null)
                FindObjectOfType<SoundManager>().ChangeMusic(NewTrack);
    }
}
