/*
 * Grants a subscription lasting a set number of days: it gets a start timestamp from TimestampIp,
 * computes the end by adding the days, and saves both fields to the player's data through
 * PlayerDB.
 */
using System.Threading.Tasks;
using UnityEngine;

[CreateAssetMenu(fileName = "NonConsumable", menuName = "ScriptableObjects/Shop/Non consumable/SubscriptionNonConsumableSO")]
public class SubscriptionNonConsumableSO : ProductBaseSO
{
    [Space(12)]
    public int days;

    public SubscriptionNonConsumableSO() : base(ProductType.Non_Consumable) { }

    public override async Task<string> Invoke()
    {
        // An empty string means success; only a failed PlayerDB update sets the error key.
        string error = "";
        long startTimestamp = await TimestampIp.GetTimestamp();
        // The end is the start moved forward by days, converted back to Unix seconds.
        long endTimestamp = TimestampIp.TimestampToDateTimeOffset(startTimestamp).AddDays(days).ToUnixTimeSeconds();

        SerializableDictionary<string, object> toUpdate = new SerializableDictionary<string, object>();
        toUpdate.Add("subscriptionStart", startTimestamp);
        toUpdate.Add("subscriptionEnd", endTimestamp);
        bool success = await PlayerDB.UpdateUserDataFields(toUpdate);

        if (success)
        {
            UserData data = PlayerDB.userData;
        }
        else
        {
            error = "PRODUCT.ERROR.SUBSCRIPTION_NON_CONSUMABLE";
        }

        return error;
    }
}
