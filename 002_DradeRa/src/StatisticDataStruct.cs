/// <summary>
/// Generic icon-id carriers: one with a percentage, one with name and result.
/// </summary>
public struct ResultSpiderStatisticData<T>
{
    public int percentage;
    public T iconId;
}

public struct ResultStatisticData<T>
{
    public string statName;
    public string result;
    public T iconId;
}
