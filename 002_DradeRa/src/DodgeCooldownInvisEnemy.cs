/*
 * Enemy that flies in a straight line while repeatedly fading its sprite out and back in. Awake
 * caches the child SpriteRenderer and its starting colour. Start launches an endless cycle that
 * runs FadeOut for _invisibleTimeEnemy seconds and then FadeIn for _visibleTimeEnemy seconds. Each
 * fade steps the alpha by 0.05 about every 0.01 s until it reaches 0 or 1.
 */
using System.Collections;
using UnityEngine;

public class DodgeCooldownInvisEnemy : DodgeCooldownBasicEnemy
{
    #region Serialized
    [SerializeField] private float _invisibleTimeEnemy, _visibleTimeEnemy;
    #endregion

    #region Private
    private Renderer _rend;
    private float _alphaVal;
    /// <summary>
    /// Alpha change per fade step; 20 steps take a fully opaque sprite to 0.
    /// </summary>
    private const float _ALPHA_VALUE = 0.05f;
    /// <summary>
    /// Working colour whose alpha is rewritten each step, so the sprite keeps the RGB it had in
    /// Awake.
    /// </summary>
    private Color _tmp = new Color(1, 1, 1, 1);
    #endregion

    private void Awake()
    {
        _rend = GetComponentInChildren<SpriteRenderer>();
        _alphaVal = _rend.GetComponentInChildren<SpriteRenderer>().color.a;
        _tmp = _rend.GetComponentInChildren<SpriteRenderer>().color;
    }

    private void Start()
    {
        StartCoroutine(SetInvisibility_CRT());
    }

    protected override void Move()
    {
        transform.localPosition += _direction * _speed * Time.deltaTime;
    }

    public override void SetParameters(WarmupEnemyDefinition enemyParameters, float maxDistance)
    {
        BasicParameters(enemyParameters, maxDistance);
        // The cast requires an invisible-enemy definition; any other WarmupEnemyDefinition throws
        // InvalidCastException.
        WarmupInvisEnemyDefinition tempEnemyParams = (WarmupInvisEnemyDefinition)enemyParameters;

        _invisibleTimeEnemy = tempEnemyParams.invisibleTime;
        _visibleTimeEnemy = tempEnemyParams.visibleTime;
    }

    public override void SetParameters(WarmupEnemyProgressionDefinition enemyParameters, float maxDistance)
    {
        BasicParameters(enemyParameters, maxDistance);
        WarmupInvisEnemyProgressionDefinition tempEnemyParams = (WarmupInvisEnemyProgressionDefinition)enemyParameters;

        _invisibleTimeEnemy = tempEnemyParams.invisibleTime;
        _visibleTimeEnemy = tempEnemyParams.visibleTime;
    }

    IEnumerator SetInvisibility_CRT()
    {
        while (true)
        {
            //Invisible enemy
            StartCoroutine(FadeOut());
            yield return new WaitForSeconds(_invisibleTimeEnemy);
            StopCoroutine(FadeOut());

            //Visible enemy
            StartCoroutine(FadeIn());
            yield return new WaitForSeconds(_visibleTimeEnemy);
            StopCoroutine(FadeIn());
        }
    }

    IEnumerator FadeOut()
    {
        while (_rend.GetComponentInChildren<SpriteRenderer>().color.a > 0.0f)
        {
            _alphaVal -= _ALPHA_VALUE;
            _tmp.a = _alphaVal;
            _rend.GetComponentInChildren<SpriteRenderer>().color = _tmp;
            // WaitForSeconds resumes no earlier than the next frame, so at most one step runs per
            // frame.
            yield return new WaitForSeconds(0.01f);
        }
    }

    IEnumerator FadeIn()
    {
        while (_rend.GetComponentInChildren<SpriteRenderer>().color.a < 1.0f)
        {
            _alphaVal += _ALPHA_VALUE;
            _tmp.a = _alphaVal;
            _rend.GetComponentInChildren<SpriteRenderer>().color = _tmp;
            yield return new WaitForSeconds(0.01f);
        }
    }
}
