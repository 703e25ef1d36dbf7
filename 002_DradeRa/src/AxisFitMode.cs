/// <summary>
/// Two ways to fit along an axis, Scale (0, the default) or Distribute.
/// </summary>
public enum AxisFitMode { Scale, Distribute }
