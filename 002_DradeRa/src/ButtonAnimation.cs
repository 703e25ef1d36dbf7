/*
 * Button animation states; None is 0 and is therefore the enum's default value.
 */
using UnityEngine;
public enum ButtonAnimation { None, Normal, Disabled }
