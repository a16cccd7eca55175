using UnityEngine;

/// <summary>
/// The scene the game is in, and the forms (windows) of the scene, found by their object names.
/// </summary>
public class GameFlow
{
    private string _currentScene = string.Empty;

    public void TransitToScene(string sceneId)
    {
        _currentScene = sceneId;
    }

    public string GetCurrentScene()
    {
        return _currentScene;
    }

    public GameObject GetFormFromID(string formId)
    {
        return GameObject.Find(formId);
    }

    /// <summary>
    /// Puts the music and sounds back to the user's volumes after a window faded them.
    /// </summary>
    public void RestoreSoundVolume()
    {
        Player user = Singleton<GameManager>.Instance.Settings.User;
        MusicManager.Instance.Music.volume = user.MusicVolume;
        MusicManager.Instance.Sounds.volume = user.SoundVolume;
        MusicManager.Instance.Ambient.volume = user.AmbientVolume;
    }
}
