/*
 * Reads guides from a Firestore collection and turns each document into typed Guide, Chapter and
 * ContentElement objects. GetAll and Get map the guide document itself, including its embedded
 * outline, through the static Map helpers. LoadChapters walks the chapters subcollection and, for
 * each chapter, its contentElements subcollection, sorting both by order. Every public read
 * catches exceptions, logs them through LogError and returns an empty, partial or null result
 * instead of throwing. The collection comes from a delegate on each call, and content element
 * subclasses are chosen through the static _elementTypes table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Firestore-backed guide storage reached directly through the Firebase SDK
/// (<see cref="FirebaseFirestore"/>). It builds typed guides from the v3_Guides collection.
/// </summary>
public class FirestoreGuideBackend : IGuideBackend
{
    /// <summary>
    /// Invoked afresh on every operation, so the collection reference is resolved when a query runs
    /// rather than when the backend is built.
    /// </summary>
    private readonly Func<CollectionReference> _collection;

    /// <summary>
    /// Maps a parsed element type to the subclass its data map is deserialized into; a type missing
    /// here makes MapContentElement throw, which aborts LoadChapters.
    /// </summary>
    private static readonly Dictionary<ContentElementType, Type> _elementTypes = new()
    {
        { ContentElementType.Video, typeof(VideoContentElement) },
        // Add a mapping when a new ContentElement subclass exists
    };

    /// <summary>
    /// Any delegate returning a CollectionReference can be supplied, so the same mapping code can
    /// read a different collection.
    /// </summary>
    public FirestoreGuideBackend(Func<CollectionReference> collection)
    {
        _collection = collection;
    }

    /// <summary>
    /// The lambda defers touching FirebaseFirestore.DefaultInstance until the first query runs.
    /// </summary>
    public static FirestoreGuideBackend Default() => new FirestoreGuideBackend(
        () => FirebaseFirestore.DefaultInstance.Collection("v3_Guides"));

    public async Task<List<Guide>> GetAll(GuideStatusFilter statuses = GuideStatusFilter.PublishedOnly)
    {
        var guides = new List<Guide>();
        // On failure the guides mapped before the exception stay in the list, so if the third
        // document fails to map, the first two are returned.
        try
        {
            var snapshots = await BuildListingQuery(statuses).GetSnapshotAsync();
            foreach (var doc in snapshots.Documents)
            {
                guides.Add(MapGuide(doc));
            }
        }
        catch (Exception e)
        {
            LogError(e);
        }

        return guides;
    }

    public async Task<Guide> Get(string id)
    {
        // A null or empty id returns null without any read.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        try
        {
            var doc = await _collection().Document(id).GetSnapshotAsync();
            // A missing document gives null, the same result as a failed read, so callers can't
            // tell the two apart from the return value.
            if (!doc.Exists)
            {
                return null;
            }

            return MapGuide(doc);
        }
        catch (Exception e)
        {
            LogError(e);
            return null;
        }
    }

    // Listing query only needs WhereEqualTo (single-field filter, no composite index).
    private Query BuildListingQuery(GuideStatusFilter statuses)
    {
        var collection = _collection();
        switch (statuses)
        {
            // Matches only documents whose status field equals "published"; All and any other enum
            // value fall through to the unfiltered collection.
            case GuideStatusFilter.PublishedOnly:
                return collection.WhereEqualTo("status", "published");
            case GuideStatusFilter.All:
            default:
                return collection;
        }
    }

    public async Task<List<Chapter>> LoadChapters(string guideId)
    {
        var chapters = new List<Chapter>();
        // A null or empty id gives an empty list without any read.
        if (string.IsNullOrEmpty(guideId))
        {
            return chapters;
        }

        try
        {
            var chapterSnaps = await _collection().Document(guideId).Collection("chapters").GetSnapshotAsync();
            foreach (var chapterDoc in chapterSnaps.Documents)
            {
                var chapter = MapChapter(chapterDoc);

                // One further read per chapter, awaited in turn, so a guide with five chapters
                // costs six queries.
                var elementSnaps = await chapterDoc.Reference.Collection("contentElements").GetSnapshotAsync();
                foreach (var elementDoc in elementSnaps.Documents)
                {
                    // An element with an unknown type throws here; the catch below then returns
                    // only the chapters already completed, in query order, because the final sort
                    // is skipped.
                    chapter.contentElements.Add(MapContentElement(elementDoc));
                }

                // Sorts ascending by order, e.g. orders 2, 0, 1 become 0, 1, 2; List.Sort is not
                // stable, so items with equal order have no guaranteed sequence.
                chapter.contentElements.Sort((a, b) => a.order.CompareTo(b.order));
                chapters.Add(chapter);
            }

            chapters.Sort((a, b) => a.order.CompareTo(b.order));
        }
        catch (Exception e)
        {
            LogError(e);
        }

        return chapters;
    }

    private static Guide MapGuide(DocumentSnapshot doc)
    {
        // The document id becomes the guide id, and each nested map (listing, catalog, learning,
        // access, stats) and the outline list is handed to its own mapper.
        var d = doc.ToDictionary();
        
        return new Guide
        {
            id = doc.Id,
            creatorId = FSConverter.ToString("creatorId", d, "", false),
            status = FSConverter.ToString("status", d, "", false),
            listing = MapListing(FSConverter.ToDictionary("listing", d, false)),
            catalog = MapCatalog(FSConverter.ToDictionary("catalog", d, false)),
            learning = MapLearning(FSConverter.ToDictionary("learning", d, false)),
            access = MapAccess(FSConverter.ToDictionary("access", d, false)),
            stats = MapStats(FSConverter.ToDictionary("stats", d, false)),
            outline = MapOutline(FSConverter.ToList("outline", d, false)),
        };
    }

    private static Chapter MapChapter(DocumentSnapshot doc)
    {
        var d = doc.ToDictionary();
        return new Chapter
        {
            id = doc.Id,
            title = FSConverter.ToString("title", d, "", false),
            objective = FSConverter.ToString("objective", d, "", false),
            order = FSConverter.ToInt("order", d, 0, false),
            isFreePreview = FSConverter.ToBool("isFreePreview", d, false, false),
        };
    }

    private static ContentElement MapContentElement(DocumentSnapshot doc)
    {
        var d = doc.ToDictionary();
        string typeString = FSConverter.ToString("type", d, "", false);
        // Parsing ignores case, so "video" and "Video" both resolve to the Video mapping; a parsed
        // type with no entry in _elementTypes is rejected the same way as an unparsable one.
        if (!Enum.TryParse(typeString, true, out ContentElementType elementType) || !_elementTypes.TryGetValue(elementType, out var expectedType))
        {
            throw new NotImplementedException($"No ContentElement mapping for type '{typeString}'.");
        }

        var data = (FSConverter.ToDictionary("data", d, false));
        // Newtonsoft converts the data map into the chosen subclass, matching keys to its public
        // fields by name, e.g. a videoRef key fills VideoContentElement.videoRef.
        var element = (ContentElement)JObject.FromObject(data).ToObject(expectedType);

        // The common fields come from the top-level document and are set after deserialization, so
        // they override any same-named keys inside data.
        element.id = doc.Id;
        element.title = FSConverter.ToString("title", d, "", false);
        element.order = FSConverter.ToInt("order", d, 0, false);
        element.isFreePreview = FSConverter.ToBool("isFreePreview", d, false, false);
        element.isOptional = FSConverter.ToBool("isOptional", d, false, false);
        element.guideId = FSConverter.ToString("guideId", d, "", false);
        element.chapterId = FSConverter.ToString("chapterId", d, "", false);

        return element;
    }

    private static GuideListing MapListing(Dictionary<string, object> fs) => new GuideListing
    {
        title = FSConverter.ToString("title", fs, "", false),
        subtitle = FSConverter.ToString("subtitle", fs, "", false),
        shortDescription = FSConverter.ToString("shortDescription", fs, "", false),
        sellingPoints = ToStringList("sellingPoints", fs),
        coverImage = FSConverter.ToString("coverImage", fs, "", false),
        presentationVideoRef = FSConverter.ToString("presentationVideoRef", fs, "", false),
    };

    private static GuideCatalog MapCatalog(Dictionary<string, object> fs) => new GuideCatalog
    {
        category = FSConverter.ToString("category", fs, "", false),
        tags = ToStringList("tags", fs),
        difficultyLevel = FSConverter.ToString("difficultyLevel", fs, "", false),
        language = FSConverter.ToString("language", fs, "", false),
    };

    private static GuideLearning MapLearning(Dictionary<string, object> fs) => new GuideLearning
    {
        learningOutcomes = ToStringList("learningOutcomes", fs),
        prerequisites = ToStringList("prerequisites", fs),
        targetAudience = ToStringList("targetAudience", fs),
    };

    private static GuideAccess MapAccess(Dictionary<string, object> fs) => new GuideAccess
    {
        isFree = FSConverter.ToBool("isFree", fs, false, false),
        purchasable = FSConverter.ToBool("purchasable", fs, false, false),
        price = MapPrice(FSConverter.ToDictionary("price", fs, false)),
        includedInPremium = FSConverter.ToBool("includedInPremium", fs, false, false),
        stripeProductId = FSConverter.ToString("stripeProductId", fs, "", false),
        stripePriceId = FSConverter.ToString("stripePriceId", fs, "", false),
    };

    private static GuidePrice MapPrice(Dictionary<string, object> fs) => new GuidePrice
    {
        // 0 when missing.
        amount = FSConverter.ToInt("amount", fs, 0, false),

        currency = FSConverter.ToString("currency", fs, "", false)
    };

    private static GuideStats MapStats(Dictionary<string, object> fs) => new GuideStats
    {
        chapterCount = FSConverter.ToInt("chapterCount", fs, 0, false),
        elementCount = FSConverter.ToInt("elementCount", fs, 0, false),
        totalDuration = FSConverter.ToInt("totalDuration", fs, 0, false),
    };

    private static List<GuideOutlineChapter> MapOutline(List<object> raw)
    {
        var outline = new List<GuideOutlineChapter>();
        // Entries that aren't maps are skipped, e.g. a list holding one map and one string yields
        // a single outline chapter; entries keep their stored order and are not sorted.
        foreach (object o in raw)
        {
            if (o is not Dictionary<string, object> fs)
            {
                continue;
            }

            outline.Add(new GuideOutlineChapter
            {
                chapterId = FSConverter.ToString("chapterId", fs, "", false),
                title = FSConverter.ToString("title", fs, "", false),
                order = FSConverter.ToInt("order", fs, 0, false),
                isFreePreview = FSConverter.ToBool("isFreePreview", fs, false, false),
                elements = MapOutlineElements(FSConverter.ToList("elements", fs, false)),
            });
        }

        return outline;
    }

    private static List<GuideOutlineElement> MapOutlineElements(List<object> raw)
    {
        var elements = new List<GuideOutlineElement>();
        // Applies the same skipping rule as MapOutline one level down, keeping each element's
        // duration as an int.
        foreach (object o in raw)
        {
            if (o is not Dictionary<string, object> fs)
            {
                continue;
            }

            elements.Add(new GuideOutlineElement
            {
                id = FSConverter.ToString("id", fs, "", false),
                type = FSConverter.ToString("type", fs, "", false),
                title = FSConverter.ToString("title", fs, "", false),
                order = FSConverter.ToInt("order", fs, 0, false),
                isFreePreview = FSConverter.ToBool("isFreePreview", fs, false, false),
                duration = FSConverter.ToInt("duration", fs, 0, false),
            });
        }

        return elements;
    }

    private static List<string> ToStringList(string key, Dictionary<string, object> fs)
    {
        var result = new List<string>();
        // Null items are dropped and the rest are converted with ToString, e.g. ["a", null, 3]
        // gives ["a", "3"].
        foreach (object o in FSConverter.ToList(key, fs, false))
        {
            if (o != null)
            {
                result.Add(o.ToString());
            }
        }

        return result;
    }

    /// <summary>
    /// CallerMemberName fills operation with the calling method, so an error in GetAll logs as
    /// "&gt;&gt;&gt;FirestoreGuideBackend.GetAll: " followed by the exception message.
    /// </summary>
    private static void LogError(Exception e, [CallerMemberName] string operation = "")
    {
        Debug.LogError($">>>FirestoreGuideBackend.{operation}: {e.Message}");
    }
}
