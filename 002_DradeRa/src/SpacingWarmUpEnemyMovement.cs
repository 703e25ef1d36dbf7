/*
 * Moves the enemy inside the camera's visible rectangle, keeping it on one side of the diagonal y
 * = -slope * x through the origin. Because slope is height over width, that line runs corner to
 * corner. Red keeps the enemy on or below the line and any other side keeps it on or above. Awake
 * computes the bounds and places the enemy at a random point. Initialize supplies the speed and
 * the direction-change interval. After EnableMovement, each frame steps along the current
 * direction, or picks a new direction aimed at a random point when the interval expires or when
 * the step is blocked.
 */
using UnityEngine;

public class SpacingWarmUpEnemyMovement : MonoBehaviour
{
    private bool _canMove;

    private const float INTERSECT_Y_AXIS_COORD = 0f;
    private Vector2 _nextPosition;
    private Vector2 _direction;
    private FloatLogaritmic _velocity;
    private FloatLogaritmic _changeTimeInterval;
    private float _changeTime;
    private float _slope;
    private float _minX, _maxX, _minY, _maxY;

    private MapSide _side;

    private void Awake() 
    {
        _direction= new Vector2(-1,1).normalized;

        // orthographicSize is half the view height, and the width follows the aspect ratio. A size
        // of 5 at 1920x1080 gives height 10, width about 17.78 and slope 0.5625.
        float screenWidth = Camera.main.orthographicSize * 2 * Screen.width / Screen.height;
        float screenHeight = Camera.main.orthographicSize * 2;
        _slope = screenHeight / screenWidth;

        _minX = -screenWidth / 2;
        _maxX = screenWidth / 2;
        _minY = -screenHeight / 2;
        _maxY = screenHeight / 2;

        _changeTime = Time.time;

        transform.position = GenerateRandomPositionInAllowedArea();

        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();
        _side = trainingConfigData.GetSide();
    }

    public void Initialize(FloatLogaritmic velocity, FloatLogaritmic intervalTime)
    {
        _velocity = velocity;
        _changeTimeInterval = intervalTime;
    }

    private void Update()
    {
        if(!_canMove){ return; }
        Vector3 translation = _direction * _velocity.GetValue() * Time.deltaTime;
        Vector3 potentialNewPosition = this.transform.position + translation;
        // The timed change looks one step ahead. If that step would leave the allowed side, the
        // new target is an allowed point.
        if((Time.time - _changeTime) > _changeTimeInterval.GetValue())
        {
            CalculateNewMovingDirection(potentialNewPosition);
            _changeTime = Time.time;
        }
        // A blocked step is not taken this frame. The enemy only turns and tries again next frame.
        if(IsInAllowedArea(potentialNewPosition) && IsWithinScreenBounds(potentialNewPosition))
        {
            transform.Translate(translation);
        }
        else
        {
            CalculateNewMovingDirection(potentialNewPosition);
        }
    }

    private void CalculateNewMovingDirection(Vector3 newposition)
    {
        // Leaving the allowed side sends the enemy back toward a random allowed point. Otherwise
        // it aims at a random point on the forbidden side, so it drifts toward the diagonal until
        // a blocked step turns it back.
        if(!IsInAllowedArea(newposition))
        {
            Vector3 randomPosition = GenerateRandomPositionInAllowedArea();
            this._direction = (randomPosition - transform.position).normalized;
            return;
        }
        Vector3 randomForbidenPosition = GenerateRandomPositionInForbiddenArea();
        this._direction = (randomForbidenPosition - transform.position).normalized;
    }

    private Vector3 GenerateRandomPositionInAllowedArea()
    {
        Vector3 randomPosition;
        // This is rejection sampling over the whole rectangle, so roughly half of all samples are
        // accepted.
        do
        {
            randomPosition = new Vector3(
                UnityEngine.Random.Range(_minX, _maxX),
                UnityEngine.Random.Range(_minY, _maxY),
                0f
            );
        }while (!IsInAllowedArea(randomPosition) || !IsWithinScreenBounds(randomPosition));

        return randomPosition;
    }

    private Vector3 GenerateRandomPositionInForbiddenArea()
    {
        Vector3 randomPosition;
        do
        {
            randomPosition = new Vector3(
                UnityEngine.Random.Range(_minX, _maxX),
                UnityEngine.Random.Range(_minY, _maxY),
                0f
            );
        } while (IsInAllowedArea(randomPosition) || !IsWithinScreenBounds(randomPosition));

        return randomPosition;
    }

    public bool IsInAllowedArea(Vector3 position)
    {
        if (_side == MapSide.Red)
        {
            // Points exactly on the diagonal count as allowed for both sides.
            return position.y <= (-_slope * position.x) + INTERSECT_Y_AXIS_COORD;
        }
        return position.y >= (-_slope * position.x) + INTERSECT_Y_AXIS_COORD;
    }

    private bool IsWithinScreenBounds(Vector3 position)
    {
        return position.x >= _minX && position.x <= _maxX &&
               position.y >= _minY && position.y <= _maxY;
    }

    #region Manage state
    public void EnableMovement()
    {
        this._canMove = true;
    }
    #endregion
}
