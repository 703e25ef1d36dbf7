/*
 * Holds the player's weekly routine choices (commitment, role, rank, whether to include survivals)
 * and saves them as a nested dictionary. The values start as "unset" markers, IsRoutineDataSet
 * checks that the first three have been chosen, and Deserialize falls back to those same markers.
 */
using System.Collections.Generic;

public class WeeklyRoutineUserConfig : IFSSerializable
{
  public ERoutineCommitment Commitment { get; private set; }
  public Role Role { get; private set; }
  public LeagueRank Rank { get; private set; }
  public bool IncludeSurvivals { get; private set; }

  public const LeagueRank DEFAULT_RANK = LeagueRank.Unranked;
  private const bool DEFAULT_INCLUDE_SURVIVALS = false;

  public WeeklyRoutineUserConfig()
  {
    Commitment = ERoutineCommitment.None;
    // Role._MAX and Unranked mark a value that has not been chosen yet.
    Role = Role._MAX;
    Rank = LeagueRank.Unranked;
    IncludeSurvivals = DEFAULT_INCLUDE_SURVIVALS;
  }

  public WeeklyRoutineUserConfig(WeeklyRoutineUserConfig routineUserConfig)
  {
    Commitment = routineUserConfig.Commitment;
    Role = routineUserConfig.Role;
    Rank = routineUserConfig.Rank;
    IncludeSurvivals = routineUserConfig.IncludeSurvivals;
  }

  public WeeklyRoutineUserConfig(ERoutineCommitment commitment, Role role, LeagueRank rank, bool includeSurvivals)
  {
    Commitment = commitment;
    Role = role;
    Rank = rank;
    IncludeSurvivals = includeSurvivals;
  }

  public bool IsRoutineDataSet()
  {
    // Survivals play no part here; only commitment, role and rank must differ from their unset
    // markers.
    return Commitment != ERoutineCommitment.None && Role != Role._MAX && Rank != LeagueRank.Unranked;
  }

  public void Serialize(Dictionary<string, object> fs)
  {
    Dictionary<string, object> dictionary = new Dictionary<string, object>();
    // Enums are stored by name and read back with ToEnum.
    dictionary.Add("commitment", (object) Commitment.ToString());
    dictionary.Add("role", (object) Role.ToString());
    dictionary.Add("rank", (object) Rank.ToString());
    dictionary.Add("includeSurvivals", (object) IncludeSurvivals);

    // Dictionary.Add throws if fs already holds this key.
    fs.Add("weeklyRoutineParameters", (object) dictionary);
  }

  public void Deserialize(Dictionary<string, object> fs)
  {
    Dictionary<string, object> dictionary = FSConverter.ToDictionary("weeklyRoutineParameters", fs, true);
    // Missing or unreadable entries fall back to the unset markers, and the survival flag falls
    // back to false.
    Commitment = FSConverter.ToEnum<ERoutineCommitment>("commitment", dictionary, ERoutineCommitment.None, false);
    Role = FSConverter.ToEnum<Role>("role", dictionary, Role._MAX, false);
    Rank = FSConverter.ToEnum<LeagueRank>("rank", dictionary, LeagueRank.Unranked, false);
    IncludeSurvivals = FSConverter.ToBool("includeSurvivals", dictionary, DEFAULT_INCLUDE_SURVIVALS, true);
  }

  public void SetRank(LeagueRank rank)
  {
    Rank = rank;
  }

  public void SetCommitment(ERoutineCommitment commitment)
  {
    Commitment = commitment;
  }

  public void SetRole(Role role)
  {
    Role = role;
  }

  public void SetIncludeSurvivals(bool includeSurvivals)
  {
    IncludeSurvivals = includeSurvivals;
  }
}
