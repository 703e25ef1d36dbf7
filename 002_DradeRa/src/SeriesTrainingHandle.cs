/// <summary>
/// Steps through a fixed list of series values, starting before the first one.
/// </summary>
public class SeriesTrainingHandle
{
    private int[] _series;

    public int Count { get; private set; }

    private int _serieId = -1;

    public SeriesTrainingHandle(int[] series)
    {
        // A null list becomes a single series with value 0.
        _series = series == null ? new int[1] : series;
        CalculateMaxSerie();
    }

    public void StartNewSerie()
    {
        _serieId++;
    }

    public int GetSerieId()
    {
        return _serieId;
    }

    /// <summary>
    /// StartNewSerie must be called first; index -1 or a series past the end throws.
    /// </summary>
    public int GetCurrentSerieValue()
    {
        return _series[_serieId];
    }


    public bool IsLastSerie()
    {
        // Only true while on the last counted series, so it is false before the first
        // StartNewSerie.
        return _serieId + 1 == Count;
    }

    public bool HasMultipleSeries()
    {
        return Count > 1;
    }

    //The number of series ends at the first 0 found after the first value.
    //Example: with the values 6,4,2,1,0,5,0,4 the number of series is 4.
    private void CalculateMaxSerie()
    {
        int max = _series.Length;
        for (int i = 1; i < _series.Length; i++)
        {
            if (_series[i] == 0)
            {
                max = i;
                break;
            }
        }

        Count = max;
    }
}
