/*
 * Drives the loading screen for a training: it spawns one of three loader UIs, sets a background,
 * makes sure the level data is loaded, then loads the training scene additively and hands control
 * to it. Start picks the loader before initializing it, starts level loading when it is needed,
 * and starts LoadYourAsyncScene, which polls the _levelIsNotLoaded flag until LoadLevel clears it.
 * When the scene reaches the activation hold, the coroutine wires three callbacks and asks the
 * loader to signal. The loader's change event allows activation, sceneLoaded makes the new scene
 * active and starts the fade, and the end of the fade unloads this loading scene.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LoadingTrainingManager : MonoBehaviour
{
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private BackgroundsByTaskSO _backgrounds;

    public enum LoadingScreenType { Tips, Icon, Training }
    /// <summary>
    /// Static so that earlier code can choose the screen style before this scene starts;
    /// SetSceneLoader resets it to Training after each use.
    /// </summary>
    public static LoadingScreenType loadingScreenType = LoadingScreenType.Training;
    public GameObject tipsSceneLoaderPrefab, iconSceneLoaderPrefab, trainingSceneLoaderPrefab;

    /// <summary>
    /// Starts true. Start clears it when no load is needed, or LoadLevel clears it on success, and
    /// LoadYourAsyncScene polls it every frame.
    /// </summary>
    private bool _levelIsNotLoaded = true;
    private string _sceneName;
    private ISceneLoader _sceneLoader;
    private AsyncOperation _asyncLoad;

    public EventTrigger backgroundEventTrigger;

    #region Monobehaviour Functions

    private void Awake()
    {
        CursorController.instance.DefineDefaultCursor(CursorSprite.Windows);
        AudioManager.instance.StopMusic();
    }

    private void OnDestroy()
    {
    }

    void Start()
    {
        SetSceneLoader();
        InitializeInfo();

        TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();
        _backgroundImage.sprite = _backgrounds.GetBackground(currentTrainingData.trainingTitle.trainingTaskV2);
        currentTrainingData.hasToPlayTutorial = !TutorialManager.IsTrainingTutorialDone(currentTrainingData.trainingTitle.trainingKey);
        Debug.Log($">>>Loading: Has to play tutorial? -> {currentTrainingData.hasToPlayTutorial}");
        // Level data is fetched only when no levelSO is attached yet and the training uses
        // leveling; otherwise the scene load can begin at once.
        if (currentTrainingData.levelSO != null || currentTrainingData.trainingTitle.Leveling == LevelingType.None)
            _levelIsNotLoaded = false;
        else
            LoadLevelAndReport();
        StartCoroutine(LoadYourAsyncScene());
    }
    /// <summary>
    /// Any exception thrown by LoadLevel is logged and the game falls back to MainScene.
    /// </summary>
    private async void LoadLevelAndReport()
    {
        try
        {
            await LoadLevel();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
            SceneManager.LoadScene("MainScene");
        }
    }
    private void SetSceneLoader()
    {
        // Every later step relies on _sceneLoader being set here. The Tips and Training loaders
        // also hook into the background EventTrigger so that a click can continue.
        switch (loadingScreenType)
        {
            case LoadingScreenType.Tips:
                {
                    GameObject spawned = Instantiate(tipsSceneLoaderPrefab, transform);
                    _sceneLoader = spawned.GetComponent<ISceneLoader>();
                    spawned.GetComponent<TipsSceneLoader>().SetBackgroundTrigger(backgroundEventTrigger);
                    break;
                }
            case LoadingScreenType.Icon:
                {
                    _sceneLoader = Instantiate(iconSceneLoaderPrefab, transform).GetComponent<ISceneLoader>();
                    break;
                }
            case LoadingScreenType.Training:
                {
                    GameObject spawned = Instantiate(trainingSceneLoaderPrefab, transform);
                    _sceneLoader = spawned.GetComponent<ISceneLoader>();
                    spawned.GetComponent<TrainingSceneLoader>().SetBackgroundTrigger(backgroundEventTrigger);
                    break;
                }
            default:
                {
                    Debug.LogError(">>>Scene Loading Error: Couldn't get any scene Loader.");
                    break;
                }
        }
        // Reset so that the next loading screen uses Training unless a caller sets the type again
        // beforehand.
        loadingScreenType = LoadingScreenType.Training;
    }
    private async Task LoadLevel()
    {
        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        TrainingDefinitionSO trainingDefinition = TrainingDatabase.GetTraining(trainingData.trainingTitle.trainingKey);

        if (trainingDefinition != null)
        {
            TrainingParentSO levelData = trainingDefinition.GetNewLevelDataInstance();
            if (levelData != null)
            {
                if (GeneratedLevelCalculator.IsGeneratedLevel(trainingData.level))
                {
                    // For a generated level, a false result returns early without clearing
                    // _levelIsNotLoaded, so the loading coroutine keeps waiting.
                    bool canThrow = await GeneratedLevelLaunch.TryLoad(trainingData, levelData);
                    if (!canThrow)
                        return;
                }
                else
                {
                    var loadedLevelData = await PlayerDB.LoadTrainingFromDB(levelData, trainingData.trainingTitle.trainingKey, trainingData.level);
                    trainingData.levelSO = loadedLevelData;
                }
            }
            else
            {
                Debug.LogError($"LevelData is null for {trainingData.trainingTitle.trainingKey}");
                SceneManager.LoadScene("MainScene");
                return;
            }
        }
        else
        {
            Debug.LogError($"Could not find trainingDefinition to load: {trainingData.trainingTitle.trainingKey}");
            SceneManager.LoadScene("MainScene");
            return;
        }
        // Reached only after the level data was handled; the failure branches above leave for
        // MainScene instead.
        _levelIsNotLoaded = false;
    }
    private void InitializeInfo()
    {
        _sceneLoader.Initialize();

        var config = TrainingConfig.GetCurrentTrainingData();
        var champSO = config.championSO;

        // The champion is applied only when one is set, the training does not force exactly one
        // playable champion, and user data exists. It is saved as the last one played only when it
        // is not the default.
        if (champSO != null && config.trainingTitle.ForcedPlayableChampionList.Count != 1 && PlayerDB.userData != null)
        {
            ChampionManager.SetUsedChampion(champSO);
            if (!config.trainingTitle.IsDefaultChampionSO)
                new ChampionFile().SaveLastChampPlayed(champSO);
        }

        _sceneName = config.trainingTitle.sceneName;

    }
    IEnumerator LoadYourAsyncScene()
    {
        var progress = 0f;

        // Until the level is ready, the reported progress creeps up at a tenth of elapsed time and
        // stops near 0.1. For example, 60 frames of 1/60 s add about 0.1.
        while (_levelIsNotLoaded)
        {
            _sceneLoader.LoadingProgress(progress);
            if (progress < 0.1f)
                progress += Time.deltaTime * 0.1f;
            yield return null;
        }

        AnalyticsUg.TrainingStarted(TrainingConfig.GetCurrentTrainingData(), TrainingLoader.LastStartKind);
        _sceneLoader.LoadingProgress(progress);
        yield return null;

        _asyncLoad = SceneManager.LoadSceneAsync(_sceneName, LoadSceneMode.Additive);
        // While activation is held back, Unity stops the load at 0.9, which is why the next loop
        // exits there. Adding 0.1 maps the 0 to 0.9 range onto 0.1 to 1.0.
        _asyncLoad.allowSceneActivation = false;
        
        while (_asyncLoad.progress < 0.9f)
        {
            _sceneLoader.LoadingProgress(0.1f + _asyncLoad.progress);
            yield return null;
        }

        _sceneLoader.LoadingProgress(1);
        yield return null;

        // Handlers are attached before SetNewSceneReadyToLoad because the icon loader raises its
        // change event synchronously inside that call.
        SceneManager.sceneLoaded += SetNewSceneAsActiveScene;
        _sceneLoader.OnChangeSceneEvent += SetCanChangeScene;
        _sceneLoader.OnTransitionEnd += UnloadPreviousScene;
        _sceneLoader.SetNewSceneReadyToLoad();
    }
    private void SetCanChangeScene()
    {
        // Lets Unity finish activating the scene; sceneLoaded then triggers
        // SetNewSceneAsActiveScene.
        _asyncLoad.allowSceneActivation = true;
    }
    private void SetNewSceneAsActiveScene(Scene newScene, LoadSceneMode loadSceneMode)
    {
        SceneManager.SetActiveScene(newScene);
        _sceneLoader.TransitionOut();
        // Unsubscribes after the first call so that later scene loads do not reach this handler.
        SceneManager.sceneLoaded -= SetNewSceneAsActiveScene;
    }
    private void UnloadPreviousScene()
    {
        // Runs only after the loader's fade has ended, so the loading UI disappears before its
        // scene is unloaded by name.
        SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("LoadingTrainingScene"));
    }
    #endregion
}
