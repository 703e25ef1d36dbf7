/*
 * Shows a patience bar over an actor, filling an Image from the handler's normalized value and
 * fading the canvas group's alpha. Initialize finds the PatienceBarHandler on the same object,
 * links its value, full and not-full events to the fill, HideElement and ShowElement, and links
 * the actor's death to DestroyElement. Those links are made only in Initialize, so handler events
 * raised before it do not reach the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatienceBarUIElement : BaseUICanvasElement
{
    public Image bar;
   
    private PatienceBarHandler _patienceBarHandler;
    private const float FADE_DURATION = 0.5f;
    private Coroutine _alphaCoroutine;

    public PatienceBarHandler PatienceBarHandler => _patienceBarHandler;
    protected override string AnchorStringName { get => "HealthBarAnchor"; }

   public override void Initialize(Actor actor)
    {
        base.Initialize(actor);
        actor.OnActorDead += DestroyElement;
        gameObject.name = "Patience_" + actor.GetKeyName();
        // The handler must sit on the same GameObject; otherwise the next line fails on a null
        // reference.
        _patienceBarHandler = GetComponent<PatienceBarHandler>();

        _patienceBarHandler.OnPatienceValueChanged += SetPatienceBarValue;
        _patienceBarHandler.OnPatienceBarIsFull += HideElement;
        _patienceBarHandler.OnPatienceBarIsNotFull += ShowElement;
        if (cug is ChampionController champ)
        {
            champ.OnChampionRevive += ShowElement;
        }

        // UI Initial values
        bar.fillAmount = 1f;
        _group.alpha = 1f;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Only the actor subscriptions are removed here; the handler subscriptions stay.
        cug.OnActorDead -= DestroyElement;
        if (cug is ChampionController champ)
        {
            champ.OnChampionRevive -= ShowElement;
        }
    }

    public override void SetColor(Color color = new Color())
    {
        // Only the default all-zero Color turns the bar white; any other color leaves it
        // unchanged.
        if(color == new Color()) // default color
        {
            bar.color = Color.white;
        }
    }
    
    private void SetPatienceBarValue(float value)
    {
        bar.fillAmount = value;
    }

    public override void SetAlpha(float targetAlpha)
    {
        // Stopping the running fade keeps two fades from fighting; the new one starts from the
        // current alpha.
        if (_alphaCoroutine != null)
        {
            StopCoroutine(_alphaCoroutine);
        }

        _alphaCoroutine = StartCoroutine(SetAlphaSmoothly(targetAlpha));
    }

    private System.Collections.IEnumerator SetAlphaSmoothly(float targetAlpha)
    {
        float startAlpha = _group.alpha;
        float elapsedTime = 0f;

        while (elapsedTime < FADE_DURATION)
        {
            elapsedTime += Time.deltaTime;
            // Lerp clamps its factor, so a fade from 1 to 0 is at 0.5 after 0.25 seconds and never
            // overshoots.
            _group.alpha = Mathf.Lerp(startAlpha, targetAlpha, elapsedTime / FADE_DURATION);
            yield return null;
        }

        _group.alpha = targetAlpha;
    }

    public void SetAlphaInvisible()
    {
        // Calls the base SetAlpha rather than this class's override, so no fade coroutine is
        // started.
        base.SetAlpha(0f);
    }
}
