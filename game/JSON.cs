using Newtonsoft.Json;

public static class JSON
{
    // null where the text is not valid JSON for T
    public static T ToObjectSafe<T>(string json) where T : class
    {
        try
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string ToJSONString(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }
}
