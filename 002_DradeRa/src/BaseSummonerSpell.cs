/// <summary>
/// Abstract casteable whose SpellDataSo views the casteable data as SpellDataSO, or null otherwise.
/// </summary>
public abstract class BaseSummonerSpell : BaseCasteable {
    public SpellDataSO SpellDataSo => _casteableData as SpellDataSO;
}
