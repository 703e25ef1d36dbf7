/*
 * Draws a results line graph. SetXAxis and SetYAxis set each axis's title, units and maximum, and
 * lay out tick labels evenly along the graph's width or height. SetPoints then scales the points
 * by those maxima and draws them. It also places an average line at the mean y value and labels
 * it. Both axis setters must run first: SetPoints refuses to draw while either maximum is still
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;



/// <summary>
/// Line graph of the results, with its axes and the average line.
/// </summary>
public class ResultsLineGraph : MonoBehaviour
{
    [SerializeField] private Text _xAxisText;
    [SerializeField] private Text _yAxisText;
    
    [Header("Line Graphic")]
    [SerializeField] private LineGraphic _lineGraphic;

    [SerializeField] private RectTransform _averageLine;

    [SerializeField] private Text _xValueText;
    [SerializeField] private Text _yValueText;

    [SerializeField] private Text _averageText;

    /// <summary>
    /// Zero means the axis has not been set yet; SetPoints checks for this.
    /// </summary>
    private int _xMaxValue = 0;
    private int _yMaxValue = 0;

    private string _xUnit = "";
    private string _yUnit = "";

    /// <summary>
    /// Set the text to set the itle of the axis x
    /// </summary>
    /// <param name="title"></param>
    /// <param name="xMaxValue"></param>
    /// <param name="ruleLabels"></param>
    public void SetXAxis(string title, int xMaxValue, string[] ruleLabels, string unit = "")
    {
        _xMaxValue = xMaxValue;
        _xUnit = unit;

        _xAxisText.text = title;
        
        int ruleLabelsLeng = ruleLabels.Length;

        // Set the values of axis x
        if (ruleLabelsLeng > 0)
        {
            // The first label reuses the template text in place; later labels are copies of it.
            var label = ruleLabels[0];
            if (!string.IsNullOrEmpty(label))
            {
                _xValueText.text = label + unit; 
            }
            else
            {
                _xValueText.text = "";
            }
            
            // With a 300-wide graph and 4 labels the step is 100, so labels 1 to 3 land at x 100,
            // 200 and 300. With one label the loop does not run, so the step is never used.
            float moveValue = _lineGraphic.rectTransform.sizeDelta.x / (ruleLabelsLeng - 1);
            Vector3 valuePos;
            for (int i = 1; i < ruleLabelsLeng; i++)
            {
                // A blank label gets no text object, but its slot stays empty and the spacing of
                // the others is kept.
                label = ruleLabels[i].Trim();
                if(!string.IsNullOrEmpty(label))
                {
                    GameObject textGO = Instantiate(_xValueText.gameObject, _xValueText.transform.parent);
                    textGO.GetComponent<Text>().text = label + unit;
                    valuePos = textGO.transform.localPosition;
                    // Only x is moved; the clone keeps the template's other local coordinates.
                    valuePos.x = moveValue * i;
                    textGO.transform.localPosition = valuePos;
                }
            }
        }
        else
        {
            _xValueText.text = "";
        }
    }


    /// <summary>
    /// Set the text to set the itle of the axis y
    /// </summary>
    /// <param name="title"></param>
    /// <param name="yMaxValue"></param>
    /// <param name="ruleLabels"></param>
    public void SetYAxis(string title, int yMaxValue, string[] ruleLabels, string unit = "")
    {
        _yMaxValue = yMaxValue;
        _yUnit = unit;

        _yAxisText.text = title;
        
        int ruleLabelsLeng = ruleLabels.Length;

        // Set the values of axis y
        if (ruleLabelsLeng > 0)
        {
            Vector3 valuePos;
            var label = ruleLabels[0];
            if (!string.IsNullOrEmpty(label))
            {
                _yValueText.text = label + unit; 
            }
            else
            {
                _yValueText.text = "";
            }
            
            // A single label is moved up to the top of the graph, its height, rather than left at
            // the template's position.
            if (ruleLabelsLeng == 1)
            {
                valuePos = _yValueText.transform.localPosition;
                valuePos.y = _lineGraphic.rectTransform.sizeDelta.y;
                _yValueText.transform.localPosition = valuePos;
            }
            
            float moveValue = _lineGraphic.rectTransform.sizeDelta.y / (ruleLabelsLeng - 1);
            for (int i = 1; i < ruleLabelsLeng; i++)
            {
                label = ruleLabels[i].Trim();
                if(!string.IsNullOrEmpty(label))
                {
                    GameObject textGO = Instantiate(_yValueText.gameObject, _yValueText.transform.parent);
                    textGO.GetComponent<Text>().text = label + unit;
                    valuePos = textGO.transform.localPosition;
                    valuePos.y = moveValue * i;
                    textGO.transform.localPosition = valuePos;
                }
            }
        }
        else
        {
            _yValueText.text = "";
        }
    }


    /// <summary>
    /// Logs an error and draws nothing unless both axes have a non-zero maximum.
    /// </summary>
    public void SetPoints(Vector2[] points)
    {
        // Check if x and y's max value are not called
        if (_xMaxValue == 0 || _yMaxValue == 0)
        {
            Debug.LogError(">>> ResultsLineGraph: axes not defined");
            return;
        }
        
        int pointslLen = points.Length;

        //Normalize the values
        float averageValue = 0;
        float pointValue;
        // The average is summed from the raw y values before they are scaled; the caller's array
        // is normalized in place to 0–1 of each axis maximum.
        for (int i = 0; i < pointslLen; i++)
        {
            pointValue = points[i].y;
            averageValue += pointValue;
            
            points[i].x /= _xMaxValue;
            points[i].y /= _yMaxValue;
        }
        // Calculate the average value
        averageValue /= pointslLen;
        // Truncated to an int: y values of 10 and 15 give an average of 12.5, shown as "12" plus
        // the unit.
        _averageText.text = string.Format("{0}{1}", (int)averageValue, _yUnit);
        SetAveragePosition(averageValue / _yMaxValue);
        
        // Draw the graphic
        _lineGraphic.DrawLine(points, true, _yMaxValue);
    }


    private void SetAveragePosition(float normalizedValue)
    {
        // Height times the normalized average: an average of 50 with a maximum of 100 on a
        // 200-high graph puts the line at y 100.
        float yValue = _lineGraphic.rectTransform.sizeDelta.y;
        _averageLine.transform.localPosition = new Vector3(0, yValue * normalizedValue, 0);
    }
}
