/*
 * Loads the subscription price tiers and the coaching offers from Firestore into static caches,
 * and hands them out on request. LoadPrices runs both loaders concurrently, and each loader
 * empties its cache before it fetches. Each loader catches its own exceptions, so one failure only
 * logs an error and never faults the combined task. Until loading has finished, the getters return
 * whatever the caches hold at that moment, which may be nothing.
 */
using Firebase.Firestore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;


public class MonthlySubscriptionPriceData 
{
    public readonly int intervalAmount;
    public readonly float pricePerInterval;
    public readonly string interval;
    public readonly float pricePerMonth;
    public readonly float totalPrice;
    public readonly float discount;
    public readonly string url;
    public readonly bool enabled;
    public readonly bool bestValue;
    public readonly string priceKey;
    
    /// <summary>
    /// Every field is read from a document dictionary by its own field name. totalPrice, discount,
    /// enabled and bestValue are read with debugError set to false, unlike the others.
    /// </summary>
    public MonthlySubscriptionPriceData(Dictionary<string, object> fs)
    {
        intervalAmount = FSConverter.ToInt(nameof(intervalAmount), fs); 
        pricePerInterval = FSConverter.ToFloat(nameof(pricePerInterval), fs);
        pricePerMonth = FSConverter.ToFloat(nameof(pricePerMonth), fs);
        interval = FSConverter.ToString(nameof(interval), fs);
        totalPrice = FSConverter.ToFloat(nameof(totalPrice), fs, debugError: false);
        discount = FSConverter.ToFloat(nameof(discount), fs, debugError: false);
        url = FSConverter.ToString(nameof(url), fs);
        enabled = FSConverter.ToBool(nameof(enabled), fs, true, debugError: false);
        bestValue = FSConverter.ToBool(nameof(bestValue), fs, false, debugError: false);
        priceKey = FSConverter.ToString(nameof(priceKey), fs);
    }

    /// <summary>
    /// Approximates a duration in days from interval and intervalAmount. For example, "weeks" with
    /// 3 gives 21, and "years" with 2 gives 730. The match is case-sensitive, and any other
    /// interval string yields -1, so callers must treat negative results as unknown.
    /// </summary>
    public int GetDurationDays()
    {
        return interval switch
        {
            "days" => intervalAmount,
            "weeks" => intervalAmount * 7,
            "months" => intervalAmount * 30,
            "years" => intervalAmount * 365,
            _ => -1
        };
    }
}

public static class PricesTable
{
    private static List<MonthlySubscriptionPriceData> _subscriptionPrices = new List<MonthlySubscriptionPriceData>();
    private static Dictionary<string, CoachingOfferData> _coachingOffers = new Dictionary<string, CoachingOfferData>();

    /// <summary>
    /// Both loads share no state, so running them through Task.WhenAll only overlaps their network
    /// waits.
    /// </summary>
    public static async Task LoadPrices()
    {
        Debug.Log(">>>PricesTable: Loading prices...");
        await Task.WhenAll(
            LoadMonthlySubscriptionPrices(),
            LoadCoachingOffers()
        );
        Debug.Log(">>>PricesTable: Finished loading prices.");
    }

    private static async Task LoadMonthlySubscriptionPrices()
    {
        Debug.Log(">>>PricesTable: Loading subscription prices...");
        // The clear happens outside the try. A failed fetch therefore leaves the list empty, or
        // partly filled if a document fails partway through the loop.
        _subscriptionPrices.Clear();
        try
        {
            QuerySnapshot allDocumentsSnapshot = await FirebaseFirestore.DefaultInstance.Collection("PricesTable_v2.0").GetSnapshotAsync();

            foreach (DocumentSnapshot doc in allDocumentsSnapshot.Documents)
            {
                MonthlySubscriptionPriceData priceData = new MonthlySubscriptionPriceData(doc.ToDictionary());
                _subscriptionPrices.Add(priceData);

                Debug.Log($">>>{nameof(PricesTable)}: Loaded subscription price: {priceData.intervalAmount} {priceData.interval}. " +
                    $"Price of {priceData.pricePerInterval}/{priceData.interval}. " +
                    $"Total price: {priceData.totalPrice}");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>>PricesTable: There was an error loading subscription prices. Error: " + e.Message);
        }
        Debug.Log(">>>PricesTable: Finished loading subscription prices.");
    }

    private static async Task LoadCoachingOffers()
    {
        Debug.Log(">>>PricesTable: Loading coaching offers...");
        // This cache is also cleared before the fetch, so after an error lookups find only the
        // offers loaded before the failure.
        _coachingOffers.Clear();
        try
        {
            CollectionReference collectionRef = FirebaseFirestore.DefaultInstance.Collection("Ecommerce").Document("Ecommerce").Collection("Products");
            QuerySnapshot allDocumentsSnapshot = await collectionRef.GetSnapshotAsync();

            foreach (DocumentSnapshot doc in allDocumentsSnapshot.Documents)
            {
                CoachingOfferData coachingOffer = new CoachingOfferData();
                coachingOffer.Deserialize(doc.ToDictionary());
                // Offers are keyed by Firestore document ID, which is the offerKey that
                // GetCoachingOffer expects.
                _coachingOffers[doc.Id] = coachingOffer;

                Debug.Log($">>>{nameof(PricesTable)}: Loaded coaching offer: {doc.Id}. Price: {coachingOffer.Price}");
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>>PricesTable: There was an error loading coaching offers. Error: " + e.Message);
        }
        Debug.Log(">>>PricesTable: Finished loading coaching offers.");
    }

    public static List<MonthlySubscriptionPriceData> GetMonthlySubscriptionPrices()
    {
        // Returns a shallow copy, so callers can reorder or trim their list without touching the
        // cache.
        return new List<MonthlySubscriptionPriceData>(_subscriptionPrices);
    }

    /// <summary>
    /// Returns null and logs a warning for an unknown key. A null offerKey makes
    /// Dictionary.TryGetValue throw ArgumentNullException.
    /// </summary>
    public static CoachingOfferData GetCoachingOffer(string offerKey)
    {
        if (_coachingOffers.TryGetValue(offerKey, out var offer))
        {
            return offer;
        }
        Debug.LogWarning($">>>PricesTable: Coaching offer with key '{offerKey}' wasn't found.");
        return null;
    }
}
