/*
 * Drives one kiting enemy orb: a moving 2D body that fades out near the end of its lifetime and
 * counts as a failure if it fades away before being hit. While moving, it bounces back whenever it
 * strays more than 4.2 units from its spawner. It also shoves any rigidbody it collides with.
 * `InitializeTarget` must be called after spawning to set its owner, lifetime, key label and size.
 * The spawner then sets its velocity.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KitingWarmupTarget : BaseClickTarget
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _keyText;

        private KeyAction _mouseKeyAction;
        private Rigidbody2D _rigidBody;
        private CircleCollider2D _collider;
        private KitingWarmupSpawner _kitingWarmupSpawner;
        /// <summary>
        /// Remaining lifetime at which fading begins, set to 20% of the initial lifetime.
        /// </summary>
        private float _lifeThreshold;
        private Vector2 _targetSize;
        private Vector2 _targetPos;
        /// <summary>
        /// Guards the bounce so it happens once per excursion beyond 4.2 units. Without it, the
        /// velocity would be reflected every frame while the orb stays outside.
        /// </summary>
        private bool hasTurned = false;

        private float alpha = 1f;

        /// <summary>
        /// Casts the shared solver back to the manager. It is null if the solver is some other
        /// `ITargetSolver`.
        /// </summary>
        KitingWarmupManager _kitingWarmupManager => _targetSolver as KitingWarmupManager;

        private void Awake()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            _collider = GetComponent<CircleCollider2D>();
            _targetSize = _background.rectTransform.localScale / 2;
        }

        public void InitializeTarget(ITargetSolver targetSolver, KitingWarmupSpawner spawner, KeyAction mouseKeyAction,
            KeyAction attackKeyAction, float newLifetime, float orbSize)
        {
            _targetSolver = targetSolver;
            _lifetime = newLifetime;
            _kitingWarmupSpawner = spawner;
            // For example, a lifetime of 5 s gives a threshold of 1 s, so fading starts after 4 s.
            _lifeThreshold = 20 * _lifetime / 100;
            _mouseKeyAction = mouseKeyAction;
            _keyText.text = KeyMapHelperUI.GetKeyAvailableActionUI(_mouseKeyAction, true, true);
            // Multiplies the current scale rather than setting it, so the prefab's base scale sets
            // the unit of `orbSize`.
            gameObject.transform.localScale = gameObject.transform.localScale * orbSize;
        }


        protected override void Update()
        {
            _lifetime -= Time.deltaTime;
            if (_lifetime <= _lifeThreshold)
            {
                // Alpha drops by 0.004 per frame, not per second, so a full fade takes 250 frames:
                // about 4.2 s at 60 fps. At zero, the orb counts as a failure, resets the player
                // orb, leaves the manager's list and is removed.
                alpha -= 0.004f;
                _canvasGroup.alpha = alpha;
                if (alpha <= 0)
                {
                    _kitingWarmupManager.AddFailure();
                    _kitingWarmupManager.EnemyDeath();
                    _kitingWarmupManager.Enemies.Remove(this);
                    AudioManager.instance.PlayEffectUp(1);
                    Remove();
                }
            }
        }

        private void LateUpdate()
        {
            // Targets bound to the 360 move-click action skip the distance bounce.
            if (_mouseKeyAction != KeyAction.evtSwitch360MoveClick)
            {
                _targetPos = new Vector2(transform.position.x, transform.position.y);
                HandleScreenBounds();
            }
        }

        private void HandleScreenBounds()
        {

            if ((Vector3.Distance(transform.position, _kitingWarmupSpawner.gameObject.transform.position) > 4.2f && !hasTurned))
            {
                // Reflects against the direction of the target as seen from the spawner, wherever
                // the spawner sits.
                _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, (transform.position - _kitingWarmupSpawner.gameObject.transform.position).normalized);
                hasTurned = true;
            }
            else if (Vector3.Distance(transform.position, _kitingWarmupSpawner.gameObject.transform.position) < 3f && hasTurned)
            {
                hasTurned = false;
            }
        }

        /// <summary>
        /// Only bodies with a rigidbody are pushed. The push mirrors the relative velocity about
        /// the line between the two centers and is scaled by 20.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (!collision.rigidbody)
                return;
            var direction = transform.position - collision.gameObject.transform.position;
            var deflection = Vector3.Reflect(collision.relativeVelocity, direction.normalized);
            collision.rigidbody.AddForce(deflection * 20f);
        }

        public void SetVelocity(Vector3 direction, float speed)
        {
            _rigidBody.velocity = direction * speed;
        }

        /// <summary>
        /// Gold is spawned through the shared UI spawner at the given world position; the target
        /// itself does not move.
        /// </summary>
        public void SpawnGold(int gold, Vector3 position)
        {
            CanvasUIElementsSpawner.instance.InstantiateGold(gold, position, true);
        }
    }
