/*
 * Defines team data and a Firestore mapping for it. TeamData is a plain holder. TeamDataFS wraps
 * one instance and exposes its fields as Firestore properties that read and write it directly, so
 * converting a document fills the wrapped TeamData. The key is not a mapped property: ToTeamData
 * attaches it and returns the wrapped instance.
 */
using System.Collections.Generic;
using Firebase.Firestore;

public class TeamData
{
  public string key;
  public string name = null;
  public string league = null;
  public string country = null;
  public string city = null;
  public string web = null;
  public string email = null;
  public string phone = null;
  public string notes = null;
  public string coachId = null;
  public List<KeyStringValue> usernames = new List<KeyStringValue>();
}

[FirestoreData]
public class TeamDataFS
{
  private TeamData _data;

  [FirestoreProperty]
  public string Name
  {
    get => _data.name;
    set => _data.name = value;
  }

  [FirestoreProperty]
  public string League
  {
    get => _data.league;
    set => _data.league = value;
  }

  [FirestoreProperty]
  public string Country
  {
    get => _data.country;
    set => _data.country = value;
  }

  [FirestoreProperty]
  public string City
  {
    get => _data.city;
    set => _data.city = value;
  }

  [FirestoreProperty]
  public string Web
  {
    get => _data.web;
    set => _data.web = value;
  }

  [FirestoreProperty]
  public string Email
  {
    get => _data.email;
    set => _data.email = value;
  }

  [FirestoreProperty]
  public string Phone
  {
    get => _data.phone;
    set => _data.phone = value;
  }

  [FirestoreProperty]
  public string Notes
  {
    get => _data.notes;
    set => _data.notes = value;
  }

  [FirestoreProperty]
  public string CoachId
  {
    get => _data.coachId;
    set => _data.coachId = value;
  }

  [FirestoreProperty]
  public Dictionary<string, string> Usernames
  {
    // A new dictionary is built on each read, so changes to the returned dictionary are not stored
    // back.
    get
    {
      Dictionary<string, string> tempUsernames = new Dictionary<string, string>();

      for (int i = 0, count = _data.usernames.Count; i < count; i++)
      {
        // Each member is written with its key and its value. A repeated key throws.
        tempUsernames.Add(_data.usernames[i].key, _data.usernames[i].value);
      }

      return tempUsernames;
    }

    set
    {
      // The list is cleared before copying, so a null value leaves the team with no usernames.
      _data.usernames.Clear();
      if (value != null)
      {
        KeyStringValue item;

        foreach (KeyValuePair<string, string> keyValuePair in value)
        {
          item = new KeyStringValue
          {
            key = keyValuePair.Key,
            value = keyValuePair.Value
          };

          _data.usernames.Add(item);
        }
      }
    }
  }

  public TeamDataFS()
  {
    _data = new TeamData();
  }

  /// <summary>
  /// The given object is kept, not copied, so writes through the wrapper change the caller's
  /// TeamData. Null is replaced with a new empty one.
  /// </summary>
  public TeamDataFS(TeamData data)
  {
    if (data == null)
    {
      _data = new TeamData();
    }
    else
    {
      _data = data;

      if (_data.usernames == null)
      {
        _data.usernames = new List<KeyStringValue>();
      }
    }
  }

  public TeamData ToTeamData(string key)
  {
    // Sets the key on the shared wrapped object itself and returns that same instance, with
    // usernames guaranteed to be a list.
    _data.key = key;

    if (_data.usernames == null)
    {
      _data.usernames = new List<KeyStringValue>();
    }

    return _data;
  }
}
