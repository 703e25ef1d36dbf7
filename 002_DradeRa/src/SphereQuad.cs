/*
 * A falling, spinning sphere showing a character that the player must hit with the matching key or
 * click while it is in the collection space. Setup picks the target type, speed curves, colors and
 * a launch mode from the spawn point. FixedUpdate pushes the sphere down with a custom force.
 * Update spins it, fails it when it drops below a height, or destroys it when the shared static
 * flag deleteSpheres is set. Successes and failures go to the KeyRainManager passed in as target
 * solver.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SphereQuad : BaseClickTarget, IClickableTarget
{
	[SerializeField] private CanvasGroup _canvasGroup;
	[SerializeField] private Image _background;
	[SerializeField] private TMP_Text _text;
	[SerializeField] private Image _frame;
	[SerializeField] private Image _glow;

	[HideInInspector] public KeyAction keyAction;

	[SerializeField] GameObject _explosion;

	Rigidbody rb;
	FloatLogaritmic _angularSpeed;
	FloatLogaritmic _speed;
    /// <summary>
    /// Static, so setting it ends every sphere at its next Update.
    /// </summary>
    public static bool deleteSpheres;
	bool _inCollectionSpace = false;
	float gravity;
	private float forceMagnitudeH = 50f;
	private void Awake()
	{
		rb = GetComponent<Rigidbody>();
    }
    
	private void Start()
	{
        // Unity calls Start after the code that created the object has run in that frame. If
        // InitializeSphereQuad ran then, this turns built-in gravity back off after the Init
        // methods turned it on.
        rb.useGravity = false;
    }

    protected override void Update()
    {
        if (deleteSpheres)
        {
            Debug.Log(">>> End and destroy sphere");
            ToDestroy();
            return;
        }

        // Falling below −4.9 counts as a disappeared key and removes the sphere.
        if(transform.position.y < -4.9f)
        {
            _targetSolver.AddFailure(ETargetTypes.Key, EFailureType.Disappear);
            Remove();
            return; 
        }

        // Spins around local z by the angular speed value per second, in the negative direction.
        transform.localEulerAngles -= new Vector3(0, 0, _angularSpeed.GetValue()) * Time.deltaTime;
    }

    private void FixedUpdate()
    {
        // A constant downward force every physics step, with its strength taken from the speed
        // value set at setup.
        rb.AddForce(new Vector3(0,-1,0) * gravity);
    }

    public void InitializeSphereQuad(WU0SphereBaseDefinition sphereProperties, KeyCoordinationSpawner.KeyRainSpawnPoint spawnPoint, SphereInfo sphereInfo, KeyRainManager warmUpManager)
	{
		keyAction = sphereInfo.keyAction;
		// Select and move clicks make a click target; every other action makes a key target.
		if (keyAction == KeyAction.evtPlayerSelectClick || keyAction == KeyAction.evtPlayerMoveClick)
		{
            _targetType = ETargetTypes.Click;
        }
		else
		{
            _targetType = ETargetTypes.Key;
        }

		if (sphereProperties is WU0SphereDefinition)
		{
            InitializeSphere((WU0SphereDefinition)sphereProperties);
		}
		else if (sphereProperties is WU0SphereProgressionDefinition)
		{
            InitializeSphere((WU0SphereProgressionDefinition)sphereProperties);
        }

        _targetSolver = warmUpManager;
        _background.color = sphereInfo.color;
        _frame.color = sphereInfo.color;
        _glow.color = sphereInfo.color;
        _canvasGroup.alpha = sphereProperties.transparency;

        SetCharacter(sphereInfo.character);

        // Top spawns only fall. SideLeft is pushed right and SideRight is pushed left.
        switch (spawnPoint)
        {
            case KeyCoordinationSpawner.KeyRainSpawnPoint.TopLeft:
            case KeyCoordinationSpawner.KeyRainSpawnPoint.TopRight:
                InitTop();
                break;
            case KeyCoordinationSpawner.KeyRainSpawnPoint.SideLeft:
                InitSide();
                break;
            case KeyCoordinationSpawner.KeyRainSpawnPoint.SideRight:
                InitRightSide();
                break;
        }
    }

    public void InitializeSphere(WU0SphereDefinition sphereProperties)
    {
        _angularSpeed = new FloatLogaritmic(sphereProperties.angularSpeed);
        _speed = new FloatLogaritmic(sphereProperties.speed);

        transform.localScale = new Vector3(sphereProperties.size, sphereProperties.size, sphereProperties.size);

        // Here gravity is the raw speed; the progression overload samples the speed curve once
        // instead.
        gravity = sphereProperties.speed;
    }

    public void InitializeSphere(WU0SphereProgressionDefinition sphereProperties)
    {
        _angularSpeed = sphereProperties.angularSpeed;
        _speed = sphereProperties.speed;

        transform.localScale = new Vector3(sphereProperties.size, sphereProperties.size, sphereProperties.size);

        gravity = sphereProperties.speed.GetValue();
    }

    private void SetCharacter(string character)
	{
		_text.text = character;
	}

	private void InitTop()
	{
        rb.isKinematic = false;
        rb.useGravity = true;
    }

    private void InitSide()
    {
        // Speeds below 1 count as 1, and the push range grows with speed. Speed 2 gives a force
        // between 65 and 290; speed 0.5 gives one between 50 and 220.
        float speedAux = _speed.GetValue() < 1 ? 1 : _speed.GetValue();

        rb.isKinematic = false;
        rb.useGravity = true;
        
        forceMagnitudeH = Random.Range((35 + (speedAux * 15)), (150 + (70 * speedAux)));

        rb.AddForce(Vector3.right * forceMagnitudeH);
    }

    private void InitRightSide()
    {
        float speedAux = _speed.GetValue() < 1 ? 1 : _speed.GetValue();

        rb.isKinematic = false;
        rb.useGravity = true;

        forceMagnitudeH = Random.Range((35 + (speedAux * 15)), (150 + (70 * speedAux)));

        rb.AddForce(Vector3.left * forceMagnitudeH);
    }

    public void SetInCollectionSpace(bool value)
    {
        _inCollectionSpace = value;
    }

    public bool GetInCollectionSpace()
    {
        return _inCollectionSpace;
    }

    public override void OnClick(KeyAction key)
    {
        // A success needs both the matching action and the collection space; any other press is a
        // misclick. The sphere is removed in either case.
        if (keyAction == key && GetInCollectionSpace())
			_targetSolver.AddSuccess(ETargetTypes.Key);
        else
            _targetSolver.AddFailure(ETargetTypes.Key, EFailureType.Missclick);
        Remove();
    }

    public override void ToDestroy()
    {
        // Spawns the explosion at the sphere's position before the base class destroys the sphere.
        Instantiate(_explosion, transform.position, Quaternion.identity);
        base.ToDestroy();
    }
}
