/*
 * Supplies the Color that a range display uses.
 */
using UnityEngine;

public interface IRangeDisplayColorSetter
{
    Color GetRangeDisplayColor();
}
