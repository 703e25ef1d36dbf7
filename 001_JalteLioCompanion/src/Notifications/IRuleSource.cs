/*
 * A named source that hands back a read-only list of notification rules.
 */
namespace JalteLio.Companion.Notifications;

using System.Collections.Generic;

internal interface IRuleSource {
    string Name { get; }

    IReadOnlyList<NotificationRule> GetRules();
}
