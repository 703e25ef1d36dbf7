/*
 * Spawns a patience bar over a duration display's target actor and uses it as a countdown. The bar
 * is filled to the duration value and drains with no regeneration. It hides itself when it empties
 * or when the display reports that it stopped. The handler's value, emptied and full events are
 * passed on to this component's public delegates.
 */
using UnityEngine;
using UnityEngine.UI;

public class DurationBarApplied : MonoBehaviour
{
    public Delegates.VoidFloatDelegate OnPatienceValueChanged;

    public Delegates.VoidVoidDelegate OnPatienceBarEmptied;

    public Delegates.VoidVoidDelegate OnPatienceBarIsFull;

    public Delegates.VoidVoidDelegate OnPatienceBarIsNotFull;

    private PatienceBarHandler _handler;

    private FloatLogaritmic _duration;

    private GameObject _barInstance;
    private PatienceBarUIElement _patienceBar;

    /// <summary>
    /// Subscribers must be on the four delegate fields before this runs, because += on the handler
    /// copies each field's current invocation list: later additions are not passed on, and a null
    /// field adds nothing. A null duration, or one of 0 or less, leaves the bar unshown while the
    /// events are still wired.
    /// </summary>
    public void DisplayDuration(IDurationDisplay durationDisplay)
    {
        _patienceBar = CanvasUIElementsSpawner.instance.InstantiatePatienceBar(durationDisplay.GetTargetActor(), new PatienceDefinition());
        _handler = _patienceBar.PatienceBarHandler;
        _handler.SetIncreasingState(false);

        _duration = durationDisplay.GetDuration();
        durationDisplay.OnStopped += AbortDuration;

        if (_duration != null && _duration.GetValue() > 0f)
        {
            ShowBar();
        }

        // Forwarding is wired after ShowBar, so events raised while the bar is being initialized
        // are not passed on.
        _handler.OnPatienceValueChanged += OnPatienceValueChanged;
        _handler.OnPatienceBarEmptied += OnPatienceBarEmptied;
        _handler.OnPatienceBarIsFull += OnPatienceBarIsFull;
        _handler.OnPatienceBarIsNotFull += OnPatienceBarIsNotFull;
    }

    private void AbortDuration()
    {
        HideBar();
    }

    private void HideBar()
    {
        _handler.SetActive(false);
    }

    private void ShowBar()
    {
        _handler.SetActive(true);

        _handler.InitializeValues(new PatienceDefinition()
        {
            patienceMax = _duration.GetValue(),
            patienceRegenerationPerSecond = 0f,
            patienceDrainPerSecond = 1f,
        });
        // Added on every ShowBar call, so the bar hides itself once it drains to empty.
        _handler.OnPatienceBarEmptied += HideBar;
    }
}
