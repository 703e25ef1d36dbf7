/*
 * Saves and loads microgame training definitions as BinaryFormatter files under the application
 * data path, in Config/Definitions/TrainingDefinitions. Each supported training type has a file
 * name prefix, and a file is named prefix, underscore, level and .json, giving one file per type
 * and level. The save overloads all route to one generic writer that refuses objects not derived
 * from TrainingParentSO. Each loader builds the same name for its type and casts what it reads.
 */
using System.IO;
// ReSharper disable InconsistentNaming

using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Scriptable training data, is serialized and saved in a file, is loaded to train.
/// </summary>
public class TrainingFiles
{
    private readonly string FOLDER_PATH;
    private const string FOLDER_NAME = "TrainingDefinitions";
    private const string LH_FILE_NAME = "lhTraining";
    private const string TH_FILE_NAME = "thTraining";
    private const string WU0_FILE_NAME = "wu0Training";

    public TrainingFiles()
    {
        FOLDER_PATH = Application.dataPath + "/Config/Definitions/" + FOLDER_NAME;
    }
        
    public void SaveTraining(LastHitMicrogameSO lhTraining)
    {
        SaveTrainingBinary(lhTraining, $"{LH_FILE_NAME}_{lhTraining.level}.json");
    }

    public void SaveTraining(TowerHitMicrogameSO thTraining)
    {
        SaveTrainingBinary(thTraining, $"{TH_FILE_NAME}_{thTraining.level}.json");
    }

    public void SaveTraining(KeyRainWarmUpSO warmUpSo) {
        SaveTrainingBinary(warmUpSo, $"{WU0_FILE_NAME}_{warmUpSo.level}.json");
    }

    private void SaveTrainingBinary<T>(T training, string fileName)
    {
        // The check runs at runtime on the passed object; an object not derived from
        // TrainingParentSO is logged and nothing is written.
        if (training is not TrainingParentSO)
        {
            Debug.LogError(">>> Saving training to JSON failed. Does not inherit from training parent.");
            return;
        }

        // Creates the folder and any missing parent folders on the first save.
        if (!Directory.Exists(FOLDER_PATH)) { Directory.CreateDirectory(FOLDER_PATH); }

        var filePath = FOLDER_PATH + "/"+fileName; 
        Debug.Log("Saving training in: "+filePath);

        // File.Create overwrites any existing file for the same type and level.
        var trainingFile = File.Create(filePath);
        new BinaryFormatter().Serialize(trainingFile, training);
        trainingFile.Close();
    }

    /// <summary>
    /// Builds the same names the save and load methods use; a key not listed here logs an error and
    /// yields an empty string.
    /// </summary>
    private string GetTrainingFileName(TrainingKey trainingKey, int level)
    {
        var file = "";
            
        // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
        switch (trainingKey)
        {
            case TrainingKey.LH:
                file = $"{LH_FILE_NAME}_{level}.json";
                break;
            case TrainingKey.TH:
                file = $"{TH_FILE_NAME}_{level}.json";
                break;
            case TrainingKey.WU0:
                file = $"{WU0_FILE_NAME}_{level}.json";
                break;
            default:
                Debug.LogError(">>>Couldn't find training file name");
                break;
        }
        return file;
    }
        
    public LastHitMicrogameSO LoadLHAnalyticTraining(int level)
    {
        LastHitMicrogameSO lhTraining = null;
        var filePath = $"{FOLDER_PATH}/{LH_FILE_NAME}_{level}.json";

        // A missing file logs an error and returns null; a file holding another type makes the
        // cast throw.
        if(File.Exists(filePath))
        {
            var trainingFile = File.OpenRead(filePath);
            lhTraining = (LastHitMicrogameSO) new BinaryFormatter().Deserialize(trainingFile);
            trainingFile.Close();
        }
        else
        {
            Debug.LogError(">>>Couldn't find file: "+filePath);
        }

        return lhTraining;
    }
        
    public TowerHitMicrogameSO LoadTHAnalyticTraining(int level)
    {
        TowerHitMicrogameSO thTraining = null;
        var filePath = $"{FOLDER_PATH}/{TH_FILE_NAME}_{level}.json";

        // Same lookup as LoadLHAnalyticTraining, for TowerHitMicrogameSO files.
        if(File.Exists(filePath))
        {
            var trainingFile = File.OpenRead(filePath);
            thTraining = (TowerHitMicrogameSO)new BinaryFormatter().Deserialize(trainingFile);
            trainingFile.Close();
        }
        else
        {
            Debug.LogError(">>>Couldn't find file: "+filePath);
        }
            
        return thTraining;
    }

    public KeyRainWarmUpSO LoadWarmUpTraining(int level)
    {
        KeyRainWarmUpSO warmUp = null;
        var filePath = $"{FOLDER_PATH}/{WU0_FILE_NAME}_{level}.json";

        // Same lookup again, for KeyRainWarmUpSO files; a missing file returns null.
        if(File.Exists(filePath))
        {
            var trainingFile = File.OpenRead(filePath);
            warmUp = (KeyRainWarmUpSO)new BinaryFormatter().Deserialize(trainingFile);
            trainingFile.Close();
        }
        else
        {
            Debug.LogError(">>>Couldn't find file: "+filePath);
        }
            
        return warmUp;
    }
}
