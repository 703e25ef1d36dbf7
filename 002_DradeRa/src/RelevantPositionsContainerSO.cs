/*
 * A ScriptableObject asset that holds named lane positions, each tagged with a lane and a map
 * side.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RelevantPositionsContainer", menuName = "ScriptableObjects/RelevantPositions", order = 1)]
public class RelevantPositionsContainerSO : ScriptableObject
{
    public List<RelevantPositionData> positionsList;

    public void FillPositionsList(List<RelevantPositionData> list)
    {
        // Stores the list reference itself, so later changes to the caller's list show in the
        // asset.
        positionsList = list;
    }
}

/// <summary>
/// A single named point: its lane, its map side and its world position.
/// </summary>
[System.Serializable]
public struct RelevantPositionData
{
    public RelevantLanePosition name;
    public Lane lane;
    public MapSide mapSide;
    public Vector3 position;

    public RelevantPositionData(RelevantLanePosition name, Lane lane, MapSide side, Vector3 pos)
    {
        this.name = name;
        this.lane = lane;
        mapSide = side;
        this.position = pos;
    }
}
