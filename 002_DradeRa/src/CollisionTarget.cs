/*
 * A Minion-type collision target whose canvas fades over the final 20% of its lifetime, e.g. the
 * last 2 s of a 10 s lifetime, going from alpha 1 to about 0.
 */
using UnityEngine;
using  DG.Tweening;

public class CollisionTarget : BaseCollisionableTarget
{
    [SerializeField]
    private CanvasGroup _canvasGroup;
    public float _lifeThreshold;
    private float alpha = 1;

    public override void InitializeTarget(ITargetSolver targetSolver, float lifeTime)
    {
        base.InitializeTarget(targetSolver, lifeTime);

        _lifeThreshold = 20 * _lifetime / 100;
        _targetType = ETargetTypes.Minion;

    }

    protected override void Update()
    {
        base.Update();

        if (_lifetime <= _lifeThreshold)
        {
            alpha -= 1 / _lifeThreshold * Time.deltaTime;
            _canvasGroup.alpha = alpha;
        }
    }
}
