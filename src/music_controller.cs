using System.Collections.Generic;
using UnityEngine;

public class music_controller : MonoBehaviour
{
    AudioSource audioSource;
    public List<AudioClip> music = new List<AudioClip>();

    void Awake()
    {
        // Keeps the player, and any playing track, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        // audioSource is only set here, so stopMusic and playMusic need Start to have run first.
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    public void stopMusic()
    {
        audioSource.Stop();
    }

    public void playMusic(int index)
    {
        audioSource.Stop();
        audioSource.loop = true;
        // index must be within music, or this throws ArgumentOutOfRangeException.
        audioSource.clip = music[index];
        audioSource.volume = 1f;
        audioSource.Play();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
