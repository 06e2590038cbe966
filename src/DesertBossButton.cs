/*
 * When the player enters the trigger and the block animation isn't already playing, plays it once
 * with a 2D sound.
 */
using UnityEngine;

public class DesertBossButton : MonoBehaviour
{
    public Animation block;
    public AudioClip sound;

    void OnTriggerEnter(Collider other)
    {
        if(!(block.isPlaying) && other.CompareTag("Player"))
        {
            block.Play();
            GameManager.instance.Create2DSound(sound, 90, 110, 1, false);
        }
    }
}
