using System.Collections.Generic;

/// <summary>
/// The play session's statistics, collected for the game's server.
/// </summary>
public class ServerStatistic
{
    public Dictionary<string, string> SessionData = new Dictionary<string, string>();

    public void StartLevelSession()
    {
        SessionData.Clear();
    }

    public void SetSessionData(string key, string value)
    {
        SessionData[key] = value;
    }
}
