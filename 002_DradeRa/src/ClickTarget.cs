/*
 * A click target that shows its key label, fades out over the last 20% of its lifetime and
 * measures how long it stayed alive.
 */
using UnityEngine;
using TMPro;

public class ClickTarget : BaseClickTarget
{

    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private TMP_Text _text;
    private float _lifeThreshold;
    private float alpha = 1;
    private float _reactionTimer = 0;

    public override void InitializeTarget(ITargetSolver targetSolver, float lifeTime, KeyAction interactKeyAction)
    {
        base.InitializeTarget(targetSolver, lifeTime, interactKeyAction);

        // With a 5 s lifetime the threshold is 1 s, so fading starts when 1 s remains.
        _lifeThreshold = 20 * _lifetime / 100;
        _targetType = ETargetTypes.Click;
        _text.text = KeyMapHelperUI.GetKeyAvailableActionUI(interactKeyAction, true, true);
    }

    protected override void Update()
    {
        base.Update();
        _reactionTimer += Time.deltaTime;
        
        if (_lifetime <= _lifeThreshold)
        {
            // Alpha falls by 1/_lifeThreshold per second, which takes it from 1 to about 0 as the
            // lifetime reaches 0. With a 1 s threshold it loses 1 per second.
            alpha -= 1 / _lifeThreshold * Time.deltaTime;
            _canvasGroup.alpha = alpha;
        }
    }

    public int CalculateReactionTime()
    {
        // Seconds become whole milliseconds with truncation: 1.2347 s gives 1234.
        return (int)(_reactionTimer * 1000);
    }
}
