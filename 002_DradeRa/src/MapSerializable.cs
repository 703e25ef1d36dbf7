/// <summary>
/// Serializable holders: a generic array wrapper and string-keyed pairs whose value is generic, an
/// int or a string.
/// </summary>
[System.Serializable]
public class MappingSerializable<T>
{
    public T[] values;
}

[System.Serializable]
public class KeyValue<T>
{
    public string key;
    public T value;
}

[System.Serializable]
public class KeyIntValue
{
    public string key;
    public int value;
}

[System.Serializable]
public class KeyStringValue
{
    public string key;
    public string value;
}
