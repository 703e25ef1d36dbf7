/*
 * Groups small helper types: components that each carry one public field, a component that keeps
 * its GameObject across scene loads, and file helpers. ChampionFile saves and loads the last
 * champion played, one file per champion, under the user's persistent-data folder with
 * BinaryFormatter. It limits which types can be read back through SavedDataBinder and falls back
 * to ChampionManager when nothing usable is on disk. ExportsManager creates folders and writers
 * for export files outside the data folder and opens them in Windows Explorer through FileManager.
 * FileManager reads and writes JSON and binary files under a per-user folder, reads CSV files and
 * shows paths in Explorer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;


#region MonoBehaviour Classes


/// <summary>
/// Start runs before the first LateUpdate, so the GameObject is first marked to survive scene loads
/// and then this component removes itself after its first frame, leaving the object persistent
/// without the component.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    private void Start()
    {
        DontDestroyOnLoad(this);
    }

    private void LateUpdate()
    {
        Destroy(this);
    }
}

/// <summary>
/// Holds one public field so a value can be attached to a GameObject and read from it by other
/// scripts; the classes below follow the same shape with other types.
/// </summary>
public class ERoutineCommitmentClass : MonoBehaviour
{
    public ERoutineCommitment routineCommitment = new();
}

public class LeagueRankEnumClass : MonoBehaviour
{
    public LeagueRank leagueRank = new LeagueRank();
}

public class LeagueRoleEnumClass : MonoBehaviour
{
    public Role leagueRole = new Role();
}

public class RoleEnumClass : MonoBehaviour
{
    public Role role = new Role();
}

public class TrainingFilterEnumClass : MonoBehaviour
{
    public TrainingFilter filter = new TrainingFilter();
}

public class TrainingSkillFlagsEnumClass : MonoBehaviour
{
    public TrainingSkillFlags SkillFlags = new TrainingSkillFlags();
}

public class TrainingTaskEnumClass : MonoBehaviour
{
    public TrainingTaskV2 Task = new TrainingTaskV2();
}
#endregion


/// <summary>
/// Both folder paths are fixed at construction; the player folder depends on PlayerDB.userData at
/// that moment, so an instance built before user data exists keeps a null folder path, which string
/// concatenation treats as empty.
/// </summary>
public class ChampionFile
{
    private readonly string PLAYER_DATA_FOLDER_PATH;
    private readonly string GAME_CONFIG_FOLDER_PATH;

    /// <summary>
    /// Legacy single-file name read only by CheckLastChampPlayedOldVersions; current saves use one
    /// file per champion, named from the localized champion name plus LAST_CHAMP_FILE_SUFFIX.
    /// </summary>
    private const string LAST_CHAMP_FILE = "LastChampion.bin";
    private const string LAST_CHAMP_FILE_SUFFIX = "_Last.bin";

    /// <summary>
    /// Limits which types BinaryFormatter may instantiate: BindToType is consulted for each type
    /// name in the stream and throws SerializationException for anything not allowed, which aborts
    /// Deserialize and lands in the caller's catch.
    /// </summary>
    internal sealed class SavedDataBinder : SerializationBinder
    {
        private readonly Assembly[] allowedAssemblies;

        public SavedDataBinder(params Assembly[] allowedAssemblies)
        {
            // The core library (the assembly of object) is removed even if passed in, so core
            // types pass only through the explicit checks in IsAllowed; for example
            // ReadBinaryFile<List<int>> passes the core library as typeof(T).Assembly and it is
            // dropped here.
            this.allowedAssemblies = allowedAssemblies.Where(a => a != typeof(object).Assembly).ToArray();
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Type.GetType returns null for a name it can't resolve, and that case is rejected the
            // same way as a disallowed type.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed in saved data: " + typeName);
            }
            return type;
        }

        private bool IsAllowed(Type type)
        {
            // Arrays are judged by their element type, recursively: int[][] checks int[] and then
            // int.
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            // Closed generic types from System.Collections.Generic in the core library pass only
            // when every type argument passes: List<string> is accepted, Dictionary<string,
            // ChampionSO> only if ChampionSO's assembly was allowed, and an open definition such
            // as List<> falls through to the final check and is rejected.
            if (type.IsGenericType && !type.IsGenericTypeDefinition && type.Namespace == "System.Collections.Generic" && type.Assembly == typeof(object).Assembly)
            {
                return type.GetGenericArguments().All(IsAllowed);
            }
            // Any other type must be object, a primitive, an enum, string, decimal or DateTime, or
            // come from one of the allowed assemblies.
            return type == typeof(object) || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || allowedAssemblies.Contains(type.Assembly);
        }
    }

    public ChampionFile()
    {
        if (PlayerDB.userData != null)
        {
            var safeUsername = FileUtilities.SanitizePathComponent(PlayerDB.userData.username);
            PLAYER_DATA_FOLDER_PATH = Application.persistentDataPath + "/" + safeUsername + "/ChampionsData/";
        }
        GAME_CONFIG_FOLDER_PATH = Application.dataPath + "/Config/Definitions/ChampionDefinitions/";
    }

    /// <summary>
    /// Resolution order: the per-champion file, then the legacy shared file, then
    /// ChampionManager.GetPlayableChampion; a loaded champion whose windUpPercentage is zero or
    /// less is also replaced. keyName must match a ChampionKey name exactly, since Enum.IsDefined
    /// with a string is case-sensitive; any other name returns the Ezreal champion from
    /// ChampionManager.GetChampion.
    /// </summary>
    public ChampionSO LoadLastChampPlayed(string keyName)
    {
        ChampionSO lastChamp = null;
        if (Enum.IsDefined(typeof(ChampionKey), keyName))
        {
            // The file name comes from the localized display name with spaces turned into
            // underscores, so a value like "Some Name" gives Some_Name_Last.bin;
            // SaveLastChampPlayed builds the same name, so changing either side or the active
            // language changes which file is found.
            var localisedChampName = LocalizationManager.instance.GetLocalizedValue("CHAMPION." + keyName.ToUpper()).Replace(' ', '_');
            string path = PLAYER_DATA_FOLDER_PATH + localisedChampName + LAST_CHAMP_FILE_SUFFIX;
            if (File.Exists(path))
            {
                try
                {
                    Stream stream = File.OpenRead(path);
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Only types from ChampionSO's assembly plus the basic types SavedDataBinder
                    // permits can be rebuilt; anything else throws and is logged below, leaving
                    // lastChamp null so the fallbacks further down apply.
                    formatter.Binder = new SavedDataBinder(typeof(ChampionSO).Assembly);
                    lastChamp = (ChampionSO) formatter.Deserialize(stream);
                    stream.Close();
                }
                catch (Exception e)
                {
                    Debug.LogError(">>> LoadLastChampPlayed " + keyName + ": " + e.Message);
                }
            }
            else
            {
                lastChamp = CheckLastChampPlayedOldVersions(keyName);
                if (lastChamp != null)
                {
                    Debug.Log(">>> CheckLastChampPlayedOldVersions " + localisedChampName + " successful");
                }
            }

            // A stored value of zero or less is treated as incomplete, so the whole object is
            // replaced by a fresh one from ChampionManager using the saved keyName.
            if (lastChamp != null && lastChamp.windUpPercentage <= 0)
            {
                Debug.LogWarning(">>>LoadLastChampPlayed: " + lastChamp.keyName + " didn't have a WindUpPercentage value saved. Setting stats from firestore." );
                lastChamp = ChampionManager.GetPlayableChampion(lastChamp.keyName);
            }

            if (lastChamp == null)
            {
                Debug.LogWarning(">>> Couldn't find " + keyName + " last champion played.");
                lastChamp = ChampionManager.GetPlayableChampion(keyName);
            }
        }
        else
        {
            Debug.LogWarning(">>> " + keyName + " last champion played: No playable champion.");
            lastChamp = ChampionManager.GetChampion(ChampionKey.Ezreal.ToString());
        }
        return lastChamp;
    }

    /// <summary>
    /// Reads LastChampion.bin, which holds a single champion, and returns it only when its keyName
    /// equals the requested one; a mismatch, a missing file or a read error gives null.
    /// </summary>
    private ChampionSO CheckLastChampPlayedOldVersions(string keyName)
    {
        ChampionSO lastChamp = null;
        string path = PLAYER_DATA_FOLDER_PATH + LAST_CHAMP_FILE;
        if (File.Exists(path))
        {
            try
            {
                Stream stream = File.OpenRead(path);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SavedDataBinder(typeof(ChampionSO).Assembly);
                lastChamp = (ChampionSO)formatter.Deserialize(stream);
                stream.Close();
                if (lastChamp.keyName != keyName)
                {
                    lastChamp = null;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(">>> CheckLastChampPlayedOldVersions: " + e.Message);
            }
        }
        return lastChamp;
    }

    /// <summary>
    /// Returns without writing when there is no champion or no user data; otherwise creates the
    /// folder if needed and overwrites the champion's file (File.Create truncates an existing one),
    /// using the same naming as LoadLastChampPlayed.
    /// </summary>
    public void SaveLastChampPlayed(ChampionSO lastChamp)
    {
        if (lastChamp == null || PlayerDB.userData == null)
        {
            return;
        }

        if (!Directory.Exists(PLAYER_DATA_FOLDER_PATH))
        {
            try
            {
                Directory.CreateDirectory(PLAYER_DATA_FOLDER_PATH);
            }
            catch (Exception e)
            {
                Debug.LogError(">>> SaveLastChampPlayed: Couldn't create directory '" + PLAYER_DATA_FOLDER_PATH + "': " + e.Message);
                return;
            }
        }

        var localisedChampName = LocalizationManager.instance.GetLocalizedValue("CHAMPION." + lastChamp.keyName.ToUpper()).Replace(' ', '_');
        Stream stream = File.Create(PLAYER_DATA_FOLDER_PATH + localisedChampName + LAST_CHAMP_FILE_SUFFIX);
        // No binder is set because a SerializationBinder only matters when reading back.
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(stream, lastChamp);
        stream.Close();
    }
}


/// <summary>
/// EXPORTS_PATH is resolved once, two directory levels above Application.dataPath, so exports land
/// outside the project or build data folder.
/// </summary>
public static class ExportsManager
{
    private static readonly string EXPORTS_PATH = Application.dataPath + "/../../Exports/";

    /// <summary>
    /// Creates the exports folder and subfolder on demand, then returns a writer that overwrites
    /// any file of that name; the caller owns the writer and must close or dispose it for the
    /// contents to be flushed.
    /// </summary>
    public static StreamWriter CreateExportStreamWriter(string fileNameWithExtension, string subFolder = "")
    {
        CheckDirectory();
        CheckSubDirectory(ref subFolder);

        return new StreamWriter(EXPORTS_PATH + subFolder + fileNameWithExtension);
    }

    public static void OpenExportInExplorer(string exportName)
    {
        FileManager.ShowFileInExplorer(EXPORTS_PATH + exportName);
    }

    public static void OpenExportsFolderInExplorer()
    {
        FileManager.ShowFileInExplorer(EXPORTS_PATH);
    }

    private static void CheckDirectory()
    {
        if (!Directory.Exists(EXPORTS_PATH))
        {
            Directory.CreateDirectory(EXPORTS_PATH);
        }
    }

    /// <summary>
    /// Normalizes the subfolder so it can be concatenated directly: "csv" becomes "csv/", while an
    /// empty or null value leaves just EXPORTS_PATH, which CheckDirectory has already created.
    /// </summary>
    private static void CheckSubDirectory(ref string subDirectory)
    {
        if (!string.IsNullOrEmpty(subDirectory))
        {
            if (!subDirectory.EndsWith("/"))
            {
                subDirectory = subDirectory + "/";
            }
        }

        if (!Directory.Exists(EXPORTS_PATH + subDirectory))
        {
            Directory.CreateDirectory(EXPORTS_PATH + subDirectory);
        }
    }
}

/// <summary>
/// Instance methods build every path under PLAYER_PERSISTENT_DATA_PATH, fixed at construction from
/// the sanitized username; the static helpers take full paths and don't use it.
/// </summary>
public class FileManager
{
    private readonly string PLAYER_PERSISTENT_DATA_PATH;

    public FileManager()
    {
        if (PlayerDB.userData != null)
        {
            var safeUsername = FileUtilities.SanitizePathComponent(PlayerDB.userData.username);
            PLAYER_PERSISTENT_DATA_PATH = Application.persistentDataPath + "/" + safeUsername;
        }
    }
    #region Json

    /// <summary>
    /// Write a Json file on disk
    /// </summary>
    /// <param name="path">Folder subdirectory</param>
    /// <param name="fileName">Name of the file without the extension</param>
    /// <param name="objectToSerialize">Object you want to serialize</param>
    public void WriteJsonFile(string path, string fileName, System.Object objectToSerialize)
    {
        // Validation, folder and write failures are all logged rather than thrown, so the method
        // returns normally in every case.
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError(">>>FileManager: Couldn't write file. Path invalid.");
            return;
        }

        if (objectToSerialize == null)
        {
            Debug.LogError(">>>FileManager: Couldn't write file. Object to serialize is null");
            return;
        }

        string fullPath = PLAYER_PERSISTENT_DATA_PATH + "/" + path;
        if (!Directory.Exists(fullPath))
        {
            try
            {
                Directory.CreateDirectory(fullPath);
                Debug.Log("FileManager: Created directory: " + fullPath);
            }
            catch (Exception e)
            {
                Debug.LogError(">>>FileManager: Couldn't create directory '" + fullPath + "': " + e.Message);
                return;
            }
        }
        string filePath = fullPath + "/" + fileName + ".json";

        try
        {
            // JsonUtility writes only fields Unity can serialize (public or [SerializeField]
            // fields of serializable types), so dictionaries and properties are left out; the
            // writer overwrites any existing file.
            string jsonSerialized = JsonUtility.ToJson(objectToSerialize);
            StreamWriter writer = new StreamWriter(filePath);
            writer.Write(jsonSerialized);
            writer.Close();
            Debug.Log("FileManager: Writing json: " + jsonSerialized + " | in path: " + filePath);
        }
        catch (Exception e)
        {
            Debug.LogError(">>>FileManager: Write json file error: " + e.Message);
        }
    }

    /// <summary>
    /// Read a Json file
    /// </summary>
    /// <param name="path">Folder subdirectory</param>
    /// <param name="fileName">File name without extension</param>
    /// <typeparam name="T">Returned type</typeparam>
    /// <returns></returns>
    public T ReadJsonFile<T>(string path, string fileName)
    {
        // A missing file logs a warning and returns default(T), which is null for reference types;
        // a read or parse error is logged and also yields default.
        string fullPath = PLAYER_PERSISTENT_DATA_PATH + "/" + path + "/" + fileName + ".json";
        if (!File.Exists(fullPath))
        {
            Debug.LogWarning(">>>FileManager: Couldn't find file at path: " + fullPath);
            return default;
        }

        T deserializedObject = default;

        try
        {
            StreamReader reader = new StreamReader(fullPath);
            string jsonSerialized = reader.ReadToEnd();
            reader.Close();
            deserializedObject = JsonUtility.FromJson<T>(jsonSerialized);
            Debug.Log("FileManager: Reading Json: " + jsonSerialized + " | from path: " + fullPath);
        }
        catch (Exception e)
        {
            Debug.LogError(">>>FileManager: Couldn't read file, error: " + e.Message);
        }

        return deserializedObject;
    }
    #endregion

    #region Binary

    /// <summary>
    /// Write binary file
    /// </summary>
    /// <param name="path">Folder subdirectory</param>
    /// <param name="fileName">File name without extension</param>
    /// <param name="objectToSerialize">Object you want to serialize</param>
    public void WriteBinaryFile(string path, string fileName, System.Object objectToSerialize)
    {
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogError(">>>FileManager: Couldn't write file. Path invalid.");
            return;
        }

        if (objectToSerialize == null)
        {
            Debug.LogError(">>>FileManager: Couldn't write file. Object to serialize is null");
            return;
        }

        string fullPath = PLAYER_PERSISTENT_DATA_PATH + "/" + path;
        if (!Directory.Exists(fullPath))
        {
            try
            {
                Directory.CreateDirectory(fullPath);
                Debug.Log("FileManager: Created directory: " + fullPath);
            }
            catch (Exception e)
            {
                Debug.LogError(">>>FileManager: Couldn't create directory '" + fullPath + "': " + e.Message);
                return;
            }
        }
        string filePath = fullPath + "/" + fileName + ".bin";

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            Stream stream = File.OpenWrite(filePath);
            formatter.Serialize(stream, objectToSerialize);
            stream.Close();
        }
        catch (Exception e)
        {
            Debug.LogError(">>>FileManager: Error writing binary: " + e.Message);
        }
    }

    /// <summary>
    /// Read binary files
    /// </summary>
    /// <param name="path">Folder subdirectory</param>
    /// <param name="fileName">File name without extension</param>
    /// <typeparam name="T">Type returned</typeparam>
    /// <returns></returns>
    public T ReadBinaryFile<T>(string path, string fileName)
    {
        // Unlike the JSON reader, a missing file returns default(T) without logging. The binder
        // below allows this assembly and T's assembly; when T comes from the core library, such as
        // List<SomeType>, only this assembly and the basic types remain allowed.
        string fullPath = PLAYER_PERSISTENT_DATA_PATH + "/" + path + "/" + fileName + ".bin";
        if (!File.Exists(fullPath))
        {
            return default;
        }

        T deserializedObject = default;

        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            Stream stream = File.OpenRead(fullPath);
            formatter.Binder = new ChampionFile.SavedDataBinder(typeof(FileManager).Assembly, typeof(T).Assembly);
            deserializedObject = (T)formatter.Deserialize(stream);
            stream.Close();
        }
        catch (Exception e)
        {
            Debug.LogError(">>>FileManager: Couldn't read file, error: " + e.Message);
        }

        return deserializedObject;
    }
    #endregion

    /// <summary>
    /// Read a CSV file
    /// </summary>
    /// <param name="filePath">CSV File Path</param>
    /// <param name="formatSplitter"> splitter</param>
    /// <returns></returns>
    public static List<string[]> ReadCSVFile(string filePath, string formatSplitter = ";")
    {
        // Each line is split on the separator with no quote handling, so "a;b;;c" gives four
        // fields with an empty third one; only IOException (which covers a missing file or folder)
        // is caught, and lines read before an error are still returned.
        var data = new List<string[]>();
        try
        {
            using (var reader = new StreamReader(filePath))
            {
                while (!reader.EndOfStream)
                {
                    var values = reader.ReadLine().Split(formatSplitter);
                    data.Add(values);
                }
            }
        }
        catch (IOException error)
        {
            Debug.LogError(">>>FileManager: Error reading CSV file: " + error.Message + error.StackTrace);
        }

        return data;
    }

    /// <summary>
    /// Windows-only: starts explorer.exe with /select so the folder opens with the item
    /// highlighted; quotes are stripped from the path before it is wrapped in quotes, so a quote
    /// inside can't end the argument early.
    /// </summary>
    public static void ShowFileInExplorer(string filePath)
    {
        filePath = filePath.Replace(@"/", @"\");   // explorer doesn't like front slashes
        System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + filePath.Replace("\"", "") + "\"");
    }
}
