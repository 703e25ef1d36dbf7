/*
 * Analytics backend contract: async setup, consent, a user id, event recording and flushing.
 */
using System.Threading.Tasks;

public interface IAnalyticsBackend
{
    Task InitializeAsync();
    void SetConsent(bool granted);
    void SetUserId(string userId);
    void Record(AnalyticsEventData analyticsEvent);
    void Flush();
}
