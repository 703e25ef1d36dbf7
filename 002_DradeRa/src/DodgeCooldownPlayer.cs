using UnityEngine;

/// <summary>
/// Player sphere: counts an enemy contact as a hit taken and flashes red for 0.5 s.
/// </summary>
public class DodgeCooldownPlayer : MonoBehaviour
{
    #region Serialized
    [SerializeField] SpriteRenderer _playerSpriteRenderer;
    public ParticleSystem hitParticle;
    #endregion

    #region Private and protected
    float _borderTime;
    #endregion

    #region Target Solver references
    ITargetSolver targetSolver;
    #endregion

    private void Update()
    {
        if (_borderTime < 0) _borderTime = 0;
        if (_borderTime > 0)
        {
            _borderTime -= Time.deltaTime;
        }
        else
        {
            // HideError runs every frame once the flash is over, so the color stays white between
            // hits.
            HideError();
        }
    }

    /// <summary>
    /// Method to set parameters of the player sphere
    /// </summary>
    /// <param name="sizePlayer"></param>
    /// <param name="targetSolver"></param>
    public void SetParameters(float sizePlayer, ITargetSolver targetSolver)
    {
        transform.localScale = new Vector3(sizePlayer, sizePlayer, sizePlayer);
        this.targetSolver = targetSolver;
    }

    /// <summary>
    /// Detects if an enemy collides with the player and if so, triggers the ShowError() method for 0.5 seconds and count a failure.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Enemies"))
        {
            targetSolver.AddFailure(ETargetTypes.Ability, EFailureType.Hit);
            _borderTime = 0.5f;
            if (_borderTime > 0)
            {
                ShowError();
            }
            // The enemy is destroyed on contact, so it never reaches the play edge and is never
            // also counted as dodged.
            Destroy(collision.gameObject);
            AudioManager.instance.PlayEffectUp(1);
            hitParticle.Play();
        }
    }

    private void ShowError()
    {
        _playerSpriteRenderer.color = Color.red;
    }

    private void HideError()
    {
        _playerSpriteRenderer.color = Color.white;
    }
}
