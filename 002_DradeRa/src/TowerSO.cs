/*
 * Tower actor data with an empty constructor and one that takes an ActorSO, and its serialization
 * overrides write and read nothing.
 */
using System.Collections.Generic;

[System.Serializable]
public class TowerSO : ActorSO
{
    public TowerSO(){}

    public TowerSO(ActorSO actorSo) : base(actorSo) {}

    public override void Serialize(Dictionary<string, object> fs)
    {
        
    }
    public override void Deserialize(Dictionary<string, object> fs)
    {

    }
}
