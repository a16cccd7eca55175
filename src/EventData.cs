using System.Collections.Generic;

/// <summary>
/// A named message with its values, passed to EventManager's handlers.
/// </summary>
public class EventData
{
    public string Name;
    public Dictionary<string, object> Data;

    public EventData(string name)
    {
        Name = name;
        Data = new Dictionary<string, object>();
    }
}
