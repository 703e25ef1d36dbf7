/*
 * Holds a coaching offer's display texts and price. Each text is shown either as written or looked
 * up through LocalizationManager, depending on its paired flag. It is read from and written to a
 * string-keyed dictionary.
 */
using System.Collections.Generic;

/// <summary>
/// Configuration data for a coaching offer offered by the coach for course enlistment.
/// </summary>
public class CoachingOfferData : IFSSerializable
{
    public string TitleKey;
    public bool TitleIsKey;
    public float Price;
    public string Point1;
    public string Point2;
    public string Point3;
    public bool PointsAreLocalizationKeys;
    public string PriceKey;
    public string ButtonCTA;    // The text displayed on the subscribe button
    public bool ButtonCTAIsKey;

    /// <summary>
    /// When TitleIsKey is false, TitleKey is itself the text to show.
    /// </summary>
    public string GetTitle()
    {
        if (!TitleIsKey)
            return TitleKey;
        return LocalizationManager.instance.GetLocalizedValue(TitleKey);
    }

    /// <summary>
    /// The price is formatted with two decimals after a localized prefix, so 9.5 shows as "€9.50"
    /// after that prefix.
    /// </summary>
    public string GetPrice()
    {
        var from = LocalizationManager.instance.GetLocalizedValue("COMMON.FROM"); 
        return $"{from} €{Price:0.00}";
    }

    /// <summary>
    /// The passed key is always localized. The CTA is localized only when ButtonCTAIsKey is set,
    /// and a space joins the two.
    /// </summary>
    public string GetButtonLabel (string getLocalizationKey)
    {
        var cta = ButtonCTAIsKey ? LocalizationManager.instance.GetLocalizedValue(ButtonCTA) : ButtonCTA;
        return LocalizationManager.instance.GetLocalizedValue(getLocalizationKey) + " " + cta;
    }

    public string GetPoint(string point)
    {
        // Null or empty points are returned unchanged, with no localization lookup.
        if (string.IsNullOrEmpty(point))
            return point;

        if (!PointsAreLocalizationKeys)
            return point;

        return LocalizationManager.instance.GetLocalizedValue(point);
    }

    public void Serialize(Dictionary<string, object> fs)
    {
        fs["TitleKey"] = TitleKey;
        fs["TitleIsKey"] = TitleIsKey;
        fs["Price"] = Price;
        fs["PointsAreLocalizationKeys"] = PointsAreLocalizationKeys;
        fs["PriceKey"] = PriceKey;
        fs["ButtonCTA"] = ButtonCTA;
        fs["ButtonCTAIsKey"] = ButtonCTAIsKey;
        // The three points are nested under "Points" as p1 to p3. Deserialize reads them back from
        // that shape.
        fs["Points"] = new Dictionary<string, object>
        {
            { "p1", Point1 },
            { "p2", Point2 },
            { "p3", Point3 }
        };
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        TitleKey = FSConverter.ToString("TitleKey", fs, "", true);
        TitleIsKey = FSConverter.ToBool("TitleIsKey", fs, false, false);
        Price = FSConverter.ToFloat("Price", fs, 0, true);
        PointsAreLocalizationKeys = FSConverter.ToBool("PointsAreLocalizationKeys", fs, false, false);
        PriceKey = FSConverter.ToString("PriceKey", fs, "", false);
        ButtonCTA = FSConverter.ToString("ButtonCTA", fs, "", true);
        ButtonCTAIsKey = FSConverter.ToBool("ButtonCTAIsKey", fs, false, false);

        var points = FSConverter.ToDictionary("Points", fs, true);
        // If "Points" is absent, the Point fields keep whatever values they already had.
        if (points != null)
        {
            Point1 = FSConverter.ToString("p1", points, "", false);
            Point2 = FSConverter.ToString("p2", points, "", false);
            Point3 = FSConverter.ToString("p3", points, "", false);
        }
    }
}
