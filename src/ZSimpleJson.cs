/*
 * Deserializes with Json.NET defaults, unlike the Replace handling in Settings.
 */
using Newtonsoft.Json;

public static class ZSimpleJson
{
    public static T DeserializeObject<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }
}
