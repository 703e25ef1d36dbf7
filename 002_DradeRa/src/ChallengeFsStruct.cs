/*
 * Holds a key, a subcollection name and a field dictionary; struct copies share the same
 * dictionary.
 */
using System.Collections.Generic;

public struct ChallengeFsStruct
{
    public string key;
    public string subCollection;
    public Dictionary<string, object> fs;
}
