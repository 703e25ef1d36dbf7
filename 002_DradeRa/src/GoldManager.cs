/*
 * Holds an actor's gold count, which only IncreaseGold raises and Reset zeroes. SpawnGold shows a
 * gold popup only for positive amounts and only when the owner is the current player champion.
 */
using UnityEngine;

public class GoldManager
{
    private Actor _owner;
    private int _gold;
    
    public GoldManager(Actor owner)
    {
        _owner = owner;
    }
    
    public void IncreaseGold(int value)
    {
        _gold += value;
    }

    public int GetGold()
    {
        return _gold;
    }

    public void SpawnGold(int gold, Vector3 position)
    {
        ChampionController player = MobaTrainingParent.GetChampionPlayer();
        if (gold > 0 && player && player == _owner)
        {
            CanvasUIElementsSpawner.instance.InstantiateGold(gold, position, true);
        }
    }

    public void Reset()
    {
        _gold = 0;
    }
}
