/*
 * Draws a radar chart: icons evenly spaced on a ring, a background polygon with one corner per
 * stat, and a spider polygon whose corners follow each stat's percentage. Each of the three
 * overloads takes a differently keyed stat list, places icons through its matching DrawIcons, then
 * converts percentages to 0..1 fractions for the graphics. The DrawIcons variants differ only in
 * how they pick the ring radius. Icons are cloned from iconTemplate, which is destroyed
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultsSpider : MonoBehaviour
{
    /// <summary>
    /// Sprite source indexed by each stat's icon id cast to int.
    /// </summary>
    [SerializeField] private SpriteListSO _resultsSprites;
    public PolygonLadderGraphic polygonGraphic;
    public SpiderGraphic spider;
    /// <summary>
    /// Prototype for every icon; its first child must hold an Image.
    /// </summary>
    public RectTransform iconTemplate;

    /// <summary>
    /// The list order sets both the icon order around the ring and the polygon corner order.
    /// </summary>
    public void DisplaySpiderGraph(List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> stats)
    {
        int points = stats.Count;
        
        DrawIcons(stats);

        float[] values = new float[points];
        for (int i = 0; i < points; ++i)
        {
            // Percentages out of 100 become fractions, e.g. 75 becomes 0.75.
            values[i] = stats[i].percentage / 100f;
        }

        // The background polygon needs only the corner count; the spider gets the actual values.
        polygonGraphic.DrawPolygon(points);
        spider.DrawPolygon(values, true);
    }

    private void DrawIcons(List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> stats)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // Uses the smaller side so the ring fits inside the rect.
        float sizeAdapted = rectTransform.rect.width > rectTransform.rect.height
            ? rectTransform.rect.height : rectTransform.rect.width;
        // Icons sit at 43% of that side, e.g. a 400 by 300 rect gives radius 129.
        float iconRadius = sizeAdapted * 0.43f;
        
        // The first icon starts at 90 degrees, straight above the center.
        float offsetAngleInDegrees = 90f;
        int points = stats.Count; 
        // With zero stats this is infinite, but the loop then does not run.
        float iconAngle = 360.0f / points;
        float iconAngleInRadians;
        float iconX;
        float iconY;

        for (int i = 0; i < points; ++i)
        {
            // The angle decreases with i, so icons go clockwise, e.g. 4 stats give 90, 0, -90 and
            // -180 degrees: top, right, bottom, left.
            iconAngleInRadians = Mathf.Deg2Rad * (-i * iconAngle + offsetAngleInDegrees);
            iconX = Mathf.Cos(iconAngleInRadians);
            iconY = Mathf.Sin(iconAngleInRadians);
            
            RectTransform iconImage = Instantiate(iconTemplate, transform);
            iconImage.localPosition = new Vector3(iconRadius * iconX, iconRadius * iconY, 0);
            // Moving each clone to index 0 puts it first among siblings, so UI drawn later renders
            // over it.
            iconImage.SetSiblingIndex(0);
            // Reads the Image from the template's first child or one of its descendants.
            Image sprite = iconImage.GetChild(0).GetComponentInChildren<Image>();
            sprite.sprite = _resultsSprites.GetSprite((int)stats[i].iconId);
        }
        
        // Destroy takes effect at the end of the frame; after that iconTemplate no longer refers
        // to a live object to clone.
        Destroy(iconTemplate.gameObject);
    }
    
    public void DisplaySpiderGraph(List<ResultSpiderStatisticData<TrainingSkillV2>> stats)
    {
        int points = stats.Count;
        
        DrawIcons(stats);
        
        float[] values = new float[points];
        for (int i = 0; i < points; ++i)
        {
            values[i] = stats[i].percentage / 100f;
        }

        polygonGraphic.DrawPolygon(points);
        spider.DrawPolygon(values, true);
    }

    private void DrawIcons(List<ResultSpiderStatisticData<TrainingSkillV2>> stats)
    {
        // The ring radius comes from the template's own distance from its parent's origin, so
        // where the template is placed in the editor sets the ring size.
        float iconRadius = iconTemplate.localPosition.magnitude;

        float offsetAngleInDegrees = 90f;
        int points = stats.Count; 
        float iconAngle = 360.0f / points;
        float iconAngleInRadians;
        float iconX;
        float iconY;

        for (int i = 0; i < points; ++i)
        {
            iconAngleInRadians = Mathf.Deg2Rad * (-i * iconAngle + offsetAngleInDegrees);
            iconX = Mathf.Cos(iconAngleInRadians);
            iconY = Mathf.Sin(iconAngleInRadians);
            
            RectTransform iconImage = Instantiate(iconTemplate, transform);
            iconImage.localPosition = new Vector3(iconRadius * iconX, iconRadius * iconY, 0);
            iconImage.SetSiblingIndex(0);
            Image sprite = iconImage.GetChild(0).GetComponentInChildren<Image>();
            sprite.sprite = _resultsSprites.GetSprite((int)stats[i].iconId);
        }

        Destroy(iconTemplate.gameObject);
    }

    public void DisplaySpiderGraph(List<ResultSpiderStatisticData<SpriteListSO.ChampionStatsEnum>> stats)
    {
        int points = stats.Count;
        
        DrawIcons(stats);
        
        float[] values = new float[points];
        for (int i = 0; i < points; ++i)
        {
            values[i] = stats[i].percentage / 100f;
        }

        polygonGraphic.DrawPolygon(points);
        spider.DrawPolygon(values, true);
    }

    /// <summary>
    /// Same layout as the other variants, but the icons sit at half the smaller side.
    /// </summary>
    private void DrawIcons(List<ResultSpiderStatisticData<SpriteListSO.ChampionStatsEnum>> stats)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        float sizeAdapted = rectTransform.rect.width > rectTransform.rect.height
            ? rectTransform.rect.height : rectTransform.rect.width;
        float iconRadius = sizeAdapted * 0.5f;
        
        float offsetAngleInDegrees = 90f;
        int points = stats.Count; 
        float iconAngle = 360.0f / points;
        float iconAngleInRadians;
        float iconX;
        float iconY;

        for (int i = 0; i < points; ++i)
        {
            iconAngleInRadians = Mathf.Deg2Rad * (-i * iconAngle + offsetAngleInDegrees);
            iconX = Mathf.Cos(iconAngleInRadians);
            iconY = Mathf.Sin(iconAngleInRadians);
            
            RectTransform iconImage = Instantiate(iconTemplate, transform);
            iconImage.localPosition = new Vector3(iconRadius * iconX, iconRadius * iconY, 0);
            iconImage.SetSiblingIndex(0);
            Image sprite = iconImage.GetChild(0).GetComponentInChildren<Image>();
            sprite.sprite = _resultsSprites.GetSprite((int)stats[i].iconId);
        }
        
        Destroy(iconTemplate.gameObject);
    }
}
