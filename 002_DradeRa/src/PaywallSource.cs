/// Identifies the training or feature that triggered the paywall.
/// Used for analytics and to customize the offer/messaging shown.
public enum PaywallSource {
  /// <summary>
  /// Values are lower camel case, unlike most enums here.
  /// </summary>
  trainingPlay,
  trainingCustom,
  trainingInfoPopup,
  profile,
  tailoredEvaluation,
  tailoredConfiguration,
  tailoredNextTraining,
  hudFooter,
  freeTrialSeeAllPlans,
  notification
}
