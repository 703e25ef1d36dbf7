/*
 * Operators a notification rule condition applies to a context value.
 */
namespace JalteLio.Companion.Notifications;

internal enum ConditionOperator {
    Exists,
    NotExists,
    Equals,
    NotEquals,
    GreaterThan,
    LessThan,
    IsTrue,
    IsFalse
}
