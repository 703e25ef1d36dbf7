using System;
using System.Collections.Generic;
using UnityEngine;

// Import namespace

// Script que controla el funcionamiento del training de Manijeo de Dron 2
public class AimWarmUp2Manager : WarmupTrainingParent, ITargetSolver
{
    // Lista de colores
    public List<TargetColors> Colors = new List<TargetColors>();

    // Prefab de la esfera
    public AimSimulatorProjectile _sphereProjectilePrefab;

    // Clase ResultData que guarda las estadisticas del training
    public ResultAimSimulatorData _resultData = new ResultAimSimulatorData();

    /// <summary>
    /// The abilities array must hold at least four entries, because SetUpAbilities indexes 0 to 3.
    /// </summary>
    [Header("General")]
    // Posición del player
    [SerializeField] private Transform playerTransform;
    // Arreglo de clases de habilidades del player
    public AimSimulatorAbilityController[] abilities;
    // Clase que controla el spawn
    public BasicSpawner BasicSpawner;

    [Space(10f)]
    // Prefab del modal de resultados
    public GameObject finalResultsPrefab;

    // Tamaño de la esfera
    private float _sizeProjectile;
    // Velocidad de la esfera
    private float _speedProjectile;
    // Combo actual
    private int _combo;

    // Listado de KeysCast
    private KeyCast[] keyMap;

    protected override void Awake()
    {
        base.Awake();
        // The key map is read once here, so changes made to bindings during a session are not
        // picked up.
        keyMap = InputManager.GetCurrentKeyMap();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Music is stopped when the manager is destroyed, so leaving the drill ends its
        // soundtrack.
        AudioManager.instance.StopMusic();
    }

    // Método que actualiza el estado de Inicio del Training
    protected override void UpdateStartState()
    {
        // Se da la señal de inicio de progresión
        ProgressionTimer.StartProgression();
        // Establece el estado de Training
        cvv = TrainingParent.TrainingState.Training;

        // Se reinicia el combo
        _combo = 0;
        // Listeners are notified before the timer and spawner start.
        TrainingParent.OnTrainingStart?.Invoke();

        // The spawner gets float.MaxValue so it keeps running until UpdateEndState stops it.
        _timer.StartTimer(_trainingDuration);
        // Empieza el spawner
        BasicSpawner.StartSpawner(float.MaxValue);

        // Se inicializan las habilidades
        StartAbilities();
    }

    // Mëtodo que actualiza el estado de Training
    protected override void UpdateTrainingState()
    {
        // Método que detecta las teclas presionadas
        CheckKeyboardInput();

        // Detecta cuando el tiempo del training ha llegado a 0
        if (TrainingEndHandler.CheckFinalTraining())
        {
            // The end condition depends on the mode: the countdown timer in timed mode, or lives
            // in survival mode.
            cvv = TrainingParent.TrainingState.End;
        }
    }

    // Método que actualiza el estado de Fin del Training
    protected override void UpdateEndState()
    {
        // Establecer un estado None para que no se ejecute el update
        cvv = TrainingParent.TrainingState.None;

        // Desabilita este script
        enabled = false;

        // Results are written before the spawner is stopped and the entities are cleared.
        SetResults(_resultData);

        _timer.StopTimer();
        BasicSpawner.StopSpawner();

        // Se detienen las habilidades
        StopAbilities();
        // Se eliminan las entidades
        BasicSpawner.ClearEntites();
    }

    // Método que establece las propiedades del training tipo Bio
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Conversión del padre del scriptable object a uno valido para el script
        AimWarmUp2SO aimWarmUp2SO = trainingParentSo as AimWarmUp2SO;
        // The cast gives null if the asset is not an AimWarmUp2SO, and this line would then throw.
        _trainingDuration = aimWarmUp2SO.trainingDefinition.trainingDuration;

        _timer = gameObject.AddComponent<CountdownTimer>();
        // Timed mode uses a fixed spawn rate with a single speed range; survival uses a
        // logarithmic rate with separate minimum and maximum speeds.
        BasicSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(aimWarmUp2SO.targetsPerSecond));
        BasicSpawner.SetEntityProperties(new AimSimulatorEntityProperties(this, aimWarmUp2SO.targetSpeedRange, aimWarmUp2SO.targetsLifeSpan));

        // Definir tamaño y velocidad de la esfera
        _sizeProjectile = aimWarmUp2SO.playerDefinition.sizeProjectile;
        _speedProjectile = aimWarmUp2SO.playerDefinition.speedProjectile;

        // Timed mode ends when the countdown runs out, and mistakes only trigger the red edge
        // flash.
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));

        SetUpAbilities(aimWarmUp2SO.playerDefinition.abilityCooldown);
    }

    // Método que inicializa las propiedades del training tipo Supervivencia
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        AimWarmUp2SurvivalSO aimWarmUp2SurvivalSO = trainingParentSo as AimWarmUp2SurvivalSO;

        // Survival has no time limit; Int32.MaxValue stands in for an unbounded duration while the
        // chronometer counts upward.
        _trainingDuration = Int32.MaxValue;

        _timer = gameObject.AddComponent<ChronometerTimer>();
        BasicSpawner.SetSpawnFrequency(new SpawnLogaritmicTargetsPerSeconds(aimWarmUp2SurvivalSO.targetsPerSecond));
        BasicSpawner.SetEntityProperties(new AimSimulatorEntityProperties(this, aimWarmUp2SurvivalSO.targetSpeedMin, aimWarmUp2SurvivalSO.targetSpeedMax, aimWarmUp2SurvivalSO.targetsLifeSpan));
       
        _sizeProjectile = aimWarmUp2SurvivalSO.playerDefinition.sizeProjectile;
        _speedProjectile = aimWarmUp2SurvivalSO.playerDefinition.speedProjectile;

        // Survival ends once lives are used up; LifeHudTextResponse below relies on this handler
        // being a LivesTrainingEndHandler.
        TrainingEndHandler = new LivesTrainingEndHandler(aimWarmUp2SurvivalSO.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));

        SetUpAbilities(aimWarmUp2SurvivalSO.playerDefinition.abilityCooldown);
    }

    // Método que inicializa los datos de la clase
    protected override void InitializeResultData()
    {
        // Obtener configuración del training
        TrainingConfigData trainingConfig = TrainingConfig.GetCurrentTrainingData();

        // Sacar el modo training y level actual, y establecerlos en la clase Result
        _resultData.trainingTitle = new TrainingTitle(trainingConfig.trainingTitle);
        _resultData.level = trainingConfig.level;

        // Counters are reset after the title and level are set.
        _resultData.InitializeValues();
    }

    // Método que inicializa los valores del HUD del training
    protected override void InitializeHUD()
    {
        // Establece datos del HUD
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo);
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, String.Format("x{0}", _combo));
        _hudController.SetTimer(_timer);
    }

    // Empieza el cooldown de las habilidades
    private void StartAbilities()
    {
        // Recorrer lista de habilidades ingresadas por Unity
        foreach (AimSimulatorAbilityController sphereSkillController in abilities)
        {
            sphereSkillController.Play();
        }
    }

    // Detiene el cooldown de las habilidades
    private void StopAbilities()
    {
        // Recorrer lista de habilidades ingresadas por Unity
        foreach (AimSimulatorAbilityController sphereSkillController in abilities)
        {
            sphereSkillController.Stop();
        }
    }

    // Método que detecta las teclas presionadas
    private void CheckKeyboardInput()
    {
        // Key presses are ignored while a popup is open, and only the first ready ability whose
        // key is pressed fires in a given frame.
        if (Input.anyKeyDown && PopupsManager.instance.currentPopup == null)
        {
            // Se recorren las habilidades del avión
            foreach (AimSimulatorAbilityController ability in abilities)
            {
                // Se verifica si la tecla de la habilidad fue presionada y si no esta en cooldown
                if (InputManager.GetKeyDown(ability.keyAction) && !ability._isCooldown)
                {
                    // Se castea la habilidad
                    AbilityCast(ability);
                    return;
                }
            }
        }
    }

    // Método para igualar la habilidad asignada de cada training con la del código
    private void AbilityCast(AimSimulatorAbilityController ability)
    {
        // Se reinicia el cooldown de la habilidad
        ability.ResetCooldown();

        // Se obtiene la posicion del mouse en la pantalla
        Vector3 vector3 =  new Vector3(Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition()).x,
                                       Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition()).y,
                                       0);

        // Se instancia el prefab de la esfera
        AimSimulatorProjectile SphereProjectile = Instantiate(_sphereProjectilePrefab, playerTransform.position, Quaternion.identity);

        // Se le asigna a la esfera la variable targetColor
        SphereProjectile.TargetColor = new TargetColors() { _colorType = ability.colorType };

        // An ability's colour is used as an index into Colors, so the list order has to follow the
        // ColorType values (Blue, White, Orange, Green as set up below).
        SphereProjectile._background.color = Colors[(int)ability.colorType].MinionBackgroundColor;

        // Se le inicializan las variables a la esfera (direccion, color, tamaño y velocidad)
        SphereProjectile.InitializeShoot(vector3,
                                         Colors[((int)ability.colorType)].MinionBackgroundColor, _sizeProjectile,
                                         _speedProjectile, this);
    }
    
    // Se inicializa la duración del cooldown de las habilidades
    private void SetUpAbilities(float[] abilityCooldowns)
    {
        // Recorrer la lista de habilidades y establecer los valores
        abilities[0].SetParameters(abilityCooldowns[0], KeyAction.evtCastSpell1, ColorType.Blue);
        // abilityCooldowns needs at least four entries; slot i is bound to evtCastSpell(i+1) and
        // to the fixed colour shown.
        abilities[1].SetParameters(abilityCooldowns[1], KeyAction.evtCastSpell2, ColorType.White);
        abilities[2].SetParameters(abilityCooldowns[2], KeyAction.evtCastSpell3, ColorType.Orange);
        abilities[3].SetParameters(abilityCooldowns[3], KeyAction.evtCastSpell4, ColorType.Green);
    }

    // Método para añadir un Hit
    public void AddSuccess(ETargetTypes targetType)
    {
        // Every hit raises the combo, and maxCombo keeps the highest combo reached during the run.
        _combo++;
        _resultData.resultsGeneral.hits ++;

        _hudController.UpdateParameter(ScoreType.Combo, String.Format("x{0}", _combo));
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());

        // Si _combo es mayor a resultData.resultsGeneral.maxCombo, establecerlo como esta
        if (_resultData.resultsGeneral.maxCombo < _combo)
        {
            _resultData.resultsGeneral.maxCombo = _combo;
        }
    }

    // Método para añadir un Fail
    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        AudioManager.instance.PlayEffectUp(1);

        // Any failure, including a shot of the wrong colour, resets the combo to zero and triggers
        // the mistake responses.
        _combo = 0;
        _resultData.resultsGeneral.failures++;

        _hudController.UpdateParameter(ScoreType.Combo, String.Format("x{0}", _combo));
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());

        TriggerMistakeEvent();
    }

    public void RemoveTargetFromList(BaseTarget target)
    {
        // Used so the spawner stops tracking a target once that target has been removed.
        BasicSpawner.RemoveEntity(target.iGameObject);
    }
}
