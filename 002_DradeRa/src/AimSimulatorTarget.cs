using System;
using UnityEngine;
using UnityEngine.UI;

// Clase de target del training Manijeo de Dron 2
public class AimSimulatorTarget : CollisionTarget
{
    // Sistema random de spawn
    System.Random randomNum = new System.Random();

    // Background del target
    [SerializeField] private Image _background;
    // Imagen del target
    public Image _minionImage;

    // Rigidbody del target
    private Rigidbody2D _rigidBody;

    // Clase manager del juego
    private AimWarmUp2Manager _aimWarmUp2Manager;

    // Limites de la pantalla
    private Vector2 _screenBounds;
    // Tamaño del target
    private Vector2 _targetSize;

    // Posición del target
    private Vector2 _targetPos;

    // Dirección random
    private Vector3 _randomDirection;

    // Booleano para reposicionar el target
    private bool _clampPosition;

    // Longitud de la detección de posición del target
    private const int PHYSICS_RAY_LENGTH = 25;

    // Tipo de color del Target
    public TargetColors TargetColor;

    /// <summary>
    /// Caches the rigidbody, screen bounds and half size once, so bounce limits assume the camera
    /// and screen size do not change while the target lives.
    /// </summary>
    private void Awake()
    {
        // Iniciación de variables
        _rigidBody = GetComponent<Rigidbody2D>();

        // The top-right screen corner in world units; the left and bottom limits are its negation,
        // so this assumes the camera is centred on the origin.
        _screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));

        // Half of the background's local scale is used as the target's half extent, so with a
        // scale of (1, 1) each limit is pulled in by 0.5 world units.
        _targetSize = _background.rectTransform.localScale / 2;
    }

    public void InitializeTarget(ITargetSolver targetSolver, float lifeTime, float speed, AimWarmUp2Manager newManager)
    {
        // These fields are also set by the base initializer just below; the manager must be
        // assigned before SetRandomColor, which reads its colour list.
        _targetSolver = targetSolver;
        _lifetime = lifeTime;
        _aimWarmUp2Manager = newManager;
        base.InitializeTarget(targetSolver, lifeTime);

        // The random colour has to be picked before the background and image colours are copied
        // from TargetColor.
        SetRandomColor();

        // Establecer color de background
        _background.color = TargetColor.MinionBackgroundColor;
        // Establecer color de la imagen
        _minionImage.color = TargetColor.MinionImageColor;

        // Establecer Target
        do
        {
            // Directions are drawn until a raycast along one hits nothing on the MinionObstacle
            // layer; if every direction is blocked this loop never ends.
            Vector2 tempDir = UnityEngine.Random.insideUnitCircle;
            _randomDirection = new Vector3(tempDir.x, tempDir.y, 0);
        } while (!IsValidDirection(_randomDirection));

        // Establecer parametros
        SetParameters(_randomDirection, speed);
    }

    // Ciclo anterior a la liberación de los Frame
    private void LateUpdate()
    {
        // Sacar posición del target
        _targetPos = new Vector2(transform.position.x, transform.position.y);
        // Reposicionar si es necesario
        HandleScreenBounds();
    }

    // Método para calcular la posición del target
    private void HandleScreenBounds()
    {
        // Booleano inicial para determinar que no es necesario reposicionar
        _clampPosition = false;

        // Si la posición es mayor a los limites de la pantalla
        if (_targetPos.x >= (_screenBounds.x - _targetSize.x))
        {
            // Cambiar dirección de movimiento
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(-1f, 0f, 0f));
            // Modificar booleano para previo reposicionamiento
            _clampPosition = true;
        }
        
        else if (_targetPos.x <= (-_screenBounds.x + _targetSize.x))
        {
            // Only one edge is handled per frame because of the else-if chain; a corner is
            // resolved over two consecutive frames.
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(1f, 0f, 0f));
            _clampPosition = true;
        }

        else if (_targetPos.y >= (_screenBounds.y - _targetSize.y))
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(0, -1f, 0f));
            _clampPosition = true;
        }

        else if (_targetPos.y <= (-_screenBounds.y + _targetSize.y))
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(0f, 1f, 0f));
            _clampPosition = true;
        }

        // Si el booleano para previo reposicionamiento es positivo
        if (_clampPosition)
        {
            // Estabiliza la posición del target
            _targetPos.x = Mathf.Clamp(_targetPos.x,
                                       -_screenBounds.x + _targetSize.x + 0.01f,
                                        _screenBounds.x - _targetSize.x - 0.01f);
            // The clamp sits 0.01 units inside each limit so the target is not still touching the
            // edge next frame and does not reflect a second time.
            _targetPos.y = Mathf.Clamp(_targetPos.y,
                                      (-_screenBounds.y + _targetSize.y + 0.01f),
                                      (_screenBounds.y - _targetSize.y - 0.01f));
            transform.position = new Vector3(_targetPos.x, _targetPos.y, transform.position.z);
        }
    }

    // Función que iguala el color de las esferas
    private void OnTriggerEnter2D(Collider2D col)
    {
        // Si el objeto col es de la etiqueta Projectile y el Tipo de color de la esfera es igual al del target
        if (col.gameObject.CompareTag("Projectile") && col.gameObject.GetComponent<AimSimulatorProjectile>().TargetColor._colorType == TargetColor._colorType)
        {
            // Destruir esfera
            AimSimulatorProjectile projectile = col.gameObject.GetComponent<AimSimulatorProjectile>();
            // A projectile of the matching colour plays effect 0, runs the base collision handling
            // and is destroyed.
            AudioManager.instance.PlayEffectUp(0);
            onCollision();
            projectile.ToDestroy();
        }
        else if (col.gameObject.CompareTag("Projectile"))
        {
            // A projectile of any other colour counts as a failure for the solver it carries and
            // is destroyed, leaving the target in place.
            AimSimulatorProjectile projectile = col.gameObject.GetComponent<AimSimulatorProjectile>();

            projectile.TargetSolver.AddFailure(ETargetTypes.Minion, EFailureType.Disappear);
            projectile.ToDestroy();
        }
    }

    // Método para establecer la velocidad del target
    private void SetParameters(Vector3 direction, float speed)
    {
        // The scale is reset to one before the velocity is set, since a pooled or reused target
        // may arrive with a different scale.
        transform.localScale = new Vector3(1f, 1f, 1f);
        SetVelocity(direction.normalized, speed);
    }

    // Detectar si el target no está muy cerca de otro
    private bool IsValidDirection(Vector3 directionVector)
    {
        // Only colliders on the MinionObstacle layer block a direction; the ray reaches
        // PHYSICS_RAY_LENGTH (25) world units.
        int obstableLayerMask = LayerMask.GetMask("MinionObstacle");

        RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, directionVector, PHYSICS_RAY_LENGTH, obstableLayerMask);

        // Encontro algo
        if (hitInfo)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    // Función para establecer color
    private void SetRandomColor()
    {
        // Elegir un color random
        var randomNumber = randomNum.Next(0, _aimWarmUp2Manager.Colors.Count);

        // Establecer el tipo
        TargetColor._colorType = (ColorType)randomNumber;
        // Establecer el color del background
        TargetColor.MinionBackgroundColor = _aimWarmUp2Manager.Colors[randomNumber].MinionBackgroundColor;
        // Establecer el color de la imagen del target
        TargetColor.MinionImageColor = _aimWarmUp2Manager.Colors[randomNumber].MinionImageColor;
    }

    // Método para establecer la velcocidad del target
    public void SetVelocity(Vector3 direction, float speed)
    {
        // Speed is applied as given; SetParameters passes a normalized direction, so speed is in
        // world units per second there.
        _rigidBody.velocity = direction * speed;
    }
}
