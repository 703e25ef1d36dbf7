/*
 * Async billing contract: fetch plans, make a checkout URL for a plan key, or a portal URL.
 */
using System.Threading.Tasks;

public interface IBillingProvider
{
    Task<SubscriptionPlansResponse> GetPlansAsync();
    Task<string> CreateCheckoutUrlAsync(string planKey);
    Task<string> CreatePortalUrlAsync();
}
