using UnityEngine;

/// <summary>
/// Plays the game's music, ambience and sounds. Clips load from Resources/Sounds; a clip that is
/// not there is art this build lacks, and nothing plays.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    public AudioSource Music;
    public AudioSource Sounds;
    public AudioSource Ambient;

    protected override void Awake()
    {
        base.Awake();
        Player user = Singleton<GameManager>.Instance.Settings.User;
        Music = gameObject.AddComponent<AudioSource>();
        Music.volume = user.MusicVolume;
        Sounds = gameObject.AddComponent<AudioSource>();
        Sounds.volume = user.SoundVolume;
        Ambient = gameObject.AddComponent<AudioSource>();
        Ambient.volume = user.AmbientVolume;
    }

    public static AudioClip getSoundClip(string name)
    {
        return Resources.Load<AudioClip>("Sounds/" + name);
    }

    public static void playSound(string name)
    {
        AudioClip clip = getSoundClip(name);
        if (clip != null)
        {
            Instance.Sounds.clip = clip;
            Instance.Sounds.Play();
        }
    }
}
