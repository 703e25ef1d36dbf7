/*
 * Caches every document in the SoftwareURLs Firestore collection and resolves URLs from it by
 * document ID and field. LoadSoftwareURLs must finish first. Until it does, the getters find no
 * documents, and most of them then return an empty string, log an error and log a warning. Several
 * getters pick a language entry with GetLocalizedURL, which falls back to "en". The billing
 * getters fall back to built-in defaults without logging. The FeedbackForm lookup first narrows by
 * the user's subscription state. Promotion buttons are parsed once per load and kept sorted by
 * their Order.
 */
using Firebase.Firestore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Helper class to access the software URLs in firebase
/// </summary>
public static class SoftwareURLs
{
    /// <summary>
    /// Every lookup searches this list, so it must be filled by LoadSoftwareURLs before any getter
    /// is used.
    /// </summary>
    private static List<DocumentSnapshot> softwareURLdocumentsList = new List<DocumentSnapshot>();
    private static List<PromotionButtonData> promotionButtonsList = new List<PromotionButtonData>();
    /// <summary>
    /// Field names in the FeedbackForm document that hold a separate language map for premium and
    /// free users.
    /// </summary>
    private const string FEEDBACK_FORM_PREMIUM_KEY = "premium";
    private const string FEEDBACK_FORM_FREE_KEY = "free";

    /// <summary>
    /// Returns the cached list itself, not a copy.
    /// </summary>
    public static List<PromotionButtonData> GetPromotionButtons() => promotionButtonsList;

    public static async Task LoadSoftwareURLs()
    {
        Debug.Log(">>>SoftwareURLs: Loading software URLs...");

        // Only the document list is cleared here. promotionButtonsList is rebuilt in
        // ParsePromotionButtons, so if the fetch fails the old buttons remain.
        softwareURLdocumentsList.Clear();

        try
        {
            QuerySnapshot allDocumentsSnapshot = await FirebaseFirestore.DefaultInstance.Collection("SoftwareURLs").GetSnapshotAsync();

            foreach (DocumentSnapshot doc in allDocumentsSnapshot.Documents)
            {
                softwareURLdocumentsList.Add(doc);
            }

            Debug.Log($">>>{nameof(SoftwareURLs)}: Loaded {softwareURLdocumentsList.Count} URL documents.");

            // Must run after the documents are cached, because it finds PromotionButtons through
            // the same list.
            ParsePromotionButtons();
        }
        catch (Exception e)
        {
            Debug.LogError(">>>SoftwareURLsThere was an error loading SoftwareURLs. Message: " + e.Message);
        }
    }

    private static void ParsePromotionButtons()
    {
        promotionButtonsList.Clear();

        DocumentSnapshot promotionButtonsDocument = GetDocumentSnapshot("PromotionButtons");

        if (promotionButtonsDocument == null)
            return;

        // Each top-level field whose value is a map becomes one button named by the field key.
        // Fields of any other type are skipped.
        foreach(KeyValuePair<string, object> promoButtonData in promotionButtonsDocument.ToDictionary())
        {
            if(promoButtonData.Value is Dictionary<string, object> promoButtonDataDictionary)
            {
                PromotionButtonData promoButton = new PromotionButtonData(promoButtonData.Key, promoButtonDataDictionary);
                promotionButtonsList.Add(promoButton);
            }
        }

        // Sorts ascending by Order. List.Sort is not stable, so buttons with equal Order can come
        // out in any order.
        promotionButtonsList.Sort((a, b) => a.Order.CompareTo(b.Order));
    }

    private static DocumentSnapshot GetDocumentSnapshot(string documentID)
    {
        DocumentSnapshot doc = TryGetDocumentSnapshot(documentID);
        if (doc == null)
        {
            Debug.LogError(">>>Couldn't find document requested: " + documentID);
        }
        return doc;
    }
    // Similar to GetDocumentSnapshot but doesn't log errors if the document doesn't exist
    private static DocumentSnapshot TryGetDocumentSnapshot(string documentID)
    {
        foreach (DocumentSnapshot doc in softwareURLdocumentsList)
        {
            if (doc.Id == documentID)
            {
                return doc;
            }
        }
        return null;
    }

    public static string GetDiscordInviteURL()
    {
        string documentID = "Discord";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);
        
        if (doc != null)
        {
            return FSConverter.ToString("InviteLink", doc.ToDictionary(), "https://discord.com/channels/000000000000000000/000000000000000000");
        }
        else 
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase");
            return string.Empty;
        }
    }
    
    /// <summary>
    /// The three Stripe getters read the same Stripe document and differ only in the field they
    /// read.
    /// </summary>
    public static string GetStripeCustomerPortalUrl()
    {
        string documentID = "Stripe";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);
        
        if (doc != null)
        {
            return FSConverter.ToString("customerPortalUrl", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase");
            return string.Empty;
        }
    }
    public static string GetStripeCheckoutSessionUrl()
    {
        string documentID = "Stripe";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);
        
        if (doc != null)
        {
            return FSConverter.ToString("checkoutSessionUrl", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase");
            return string.Empty;
        }
    }
    public static string GetStripeSubscriptionPlansUrl()
    {
        string documentID = "Stripe";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);
        
        if (doc != null)
        {
            return FSConverter.ToString("subscriptionPlansUrl", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase");
            return string.Empty;
        }
    }

    public static string GetShopifyAccountUrl()
    {
        return GetBillingUrl("shopifyAccountUrl", "https://shop.example/account");
    }
    public static string GetShopifyCheckoutFallbackUrl()
    {
        return GetBillingUrl("shopifyCheckoutFallbackUrl", "https://shop.example/products/sub-12m-plan");
    }
    public static string GetPayPalSubscriptionsUrl()
    {
        return GetBillingUrl("paypalSubscriptionsUrl", "https://www.paypal.com/myaccount/autopay/");
    }
    /// <summary>
    /// Uses the silent lookup, so a missing Billing document returns defaultUrl without logging.
    /// For example, with no Billing document, GetPayPalSubscriptionsUrl returns the PayPal autopay
    /// address. defaultUrl is also passed to FSConverter.ToString for a missing field.
    /// </summary>
    private static string GetBillingUrl(string field, string defaultUrl)
    {
        DocumentSnapshot doc = TryGetDocumentSnapshot("Billing");
        if (doc == null)
        {
            return defaultUrl;
        }
        return FSConverter.ToString(field, doc.ToDictionary(), defaultUrl, debugError: false);
    }

    
    public static string GetFeedbackFormURL()
    {
        DocumentSnapshot feedbackFormDocument = GetDocumentSnapshot("FeedbackForm");

        if (feedbackFormDocument == null)
            return string.Empty;

        Dictionary<string, object> feedbackFormDictionary = feedbackFormDocument.ToDictionary();
        // For example, a user with a valid subscription reads the "premium" entry. When that entry
        // yields an empty dictionary, the whole FeedbackForm document is treated as the language
        // map instead.
        string subscriptionValidityKey = SubscriptionHandler.HasValidSubscription() ? FEEDBACK_FORM_PREMIUM_KEY : FEEDBACK_FORM_FREE_KEY;
        Dictionary<string, object> subscriptionBasedFeedbackFormDictionary = FSConverter.ToDictionary(subscriptionValidityKey, feedbackFormDictionary, false);
        
        if (subscriptionBasedFeedbackFormDictionary.Count == 0)
        {
            return GetLocalizedURL(feedbackFormDictionary);
        }

        Debug.Log(">>>Found Feedback URLs based on subscription status: " + subscriptionValidityKey + ". ");
        return GetLocalizedURL(subscriptionBasedFeedbackFormDictionary);
    }

    public static string GetBugReportFormURL()
    {
        // GetDocumentSnapshot may return null, and the DocumentSnapshot overload of
        // GetLocalizedURL turns that into "".
        return GetLocalizedURL(GetDocumentSnapshot("BugReportForm"));
    }   
    public static string GetMonthlyCompetitionsURL()
    {
        return GetLocalizedURL(GetDocumentSnapshot("MonthlyCompetition"));
    }

    public static string GetProjectAllInURL()
    {
        string documentID = "ProjectAllIn";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);

        if (doc != null)
        {
            return FSConverter.ToString("LandingPage", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase");
            return string.Empty;
        }
    }

    private static string GetLocalizedURL(DocumentSnapshot document)
    {
        if (document == null)
            return "";

        return GetLocalizedURL(document.ToDictionary());
    }

    /// <summary>
    /// Uses the current language suffix as the key when the map contains it, otherwise "en". For
    /// example, with suffix "fr" and keys en and de, the "en" value is returned. A null or empty
    /// map returns "".
    /// </summary>
    private static string GetLocalizedURL(Dictionary<string, object> languageValues)
    {
        if (languageValues == null || languageValues.Count == 0)
            return "";

        string currentLanguagePrefix = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();

        if (languageValues.ContainsKey(currentLanguagePrefix))
        {
            return FSConverter.ToString(currentLanguagePrefix, languageValues);
        }
        else // Use english
        {
            return FSConverter.ToString("en", languageValues);
        }
    }

    public static string GetReferAFriendURL()
    {
        return GetLocalizedURL(GetDocumentSnapshot("ReferAFriend"));
    }

    public static string GetCoachingLandingPageURL()
    {
        string documentID = "Coaching";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);

        if (doc != null)
        {
            return FSConverter.ToString("landingPage", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase.");
            return string.Empty;
        }
    }

    public static string GetAffiliateCheckURL()
    {
        string documentID = "Affiliates";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);

        if (doc != null)
        {
            return FSConverter.ToString("checkIfAffiliateExistsUrl", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase.");
            return string.Empty;
        }
    }
    public static string GetAffiliateAssignURL()
    {
        string documentID = "Affiliates";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);

        if (doc != null)
        {
            return FSConverter.ToString("assignAffiliateToUserUrl", doc.ToDictionary());
        }
        else
        {
            Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase.");
            return string.Empty;
        }
    }

    /// <summary>
    /// Exceptions from UpdateAsync are not caught here and reach the caller.
    /// </summary>
    public static async Task TrackReferAFriendURLClick()
    {
        DocumentSnapshot document = GetDocumentSnapshot("ReferAFriend");
        if (document == null)
            return;
        // FieldValue.Increment adds to totalClicks on the server, so concurrent clicks are not
        // lost. The cached snapshot is not refreshed and keeps the old count.
        await document.Reference.UpdateAsync("totalClicks", FieldValue.Increment(1L));
    }

    public static string GetTermsAndConditionsURL()
    {
        string documentID = "TermsAndConditions";
        DocumentSnapshot doc = GetDocumentSnapshot(documentID);
        if (doc != null)
        {
            return FSConverter.ToString("web", doc.ToDictionary());
        }

        Debug.LogWarning("Document with ID '" + documentID + "' wasn't found in firebase.");
        return string.Empty;
    }
}
