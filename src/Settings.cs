using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The current user's settings and progress, saved as JSON under Application.persistentDataPath.
/// </summary>
public class Settings
{
    private const string FILE_NAME = "settings.json";

    private static readonly JsonSerializerSettings JSON = new JsonSerializerSettings
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    public Player User;

    public static Settings Load(GameData data)
    {
        Settings settings = new Settings();
        string path = Path.Combine(Application.persistentDataPath, FILE_NAME);
        settings.User = File.Exists(path) ? JsonConvert.DeserializeObject<Player>(File.ReadAllText(path), JSON) : new Player();
        settings.User.Init(data);
        return settings;
    }

    /// <summary>
    /// Writes the user to disk. The flag asks for a copy on the game's server, which this build
    /// does not have.
    /// </summary>
    public void Save(bool toServer)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, FILE_NAME), JsonConvert.SerializeObject(User, Formatting.Indented, JSON));
    }

    public void SetMusicVolume(float value)
    {
        User.MusicVolume = value;
        MusicManager.Instance.Music.volume = value;
    }

    public void SetSoundVolume(float value)
    {
        User.SoundVolume = value;
        MusicManager.Instance.Sounds.volume = value;
    }

    public void SetVoiceVolume(float value)
    {
        User.VoiceVolume = value;
    }

    public void SetAmbientVolume(float value)
    {
        User.AmbientVolume = value;
        MusicManager.Instance.Ambient.volume = value;
    }

    public void SetTutorials(bool value)
    {
        User.Tutorials = value;
    }

    public void RenameUser(string name)
    {
        User.Name = name;
        Save(false);
    }
}
