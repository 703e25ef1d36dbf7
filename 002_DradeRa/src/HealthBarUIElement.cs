/*
 * Health bar drawn over an actor. Initialize hooks the actor's health and death events, plus
 * revive for champions, so the fill and the number follow health, the bar hides on death and shows
 * again on revive. SetColor picks the fill colour from the actor's tag, and OnDisable removes the
 * handlers again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HealthBarUIElement : BaseUICanvasElement
{
    public Image bar;
    public TextMeshProUGUI hpText;

    private Color barColor = Color.white;

    protected override string AnchorStringName => "HealthBarAnchor";

    public override void Initialize(Actor actor)
    {
        base.Initialize(actor);

        gameObject.name = "Health_" + actor.GetKeyName();

        cug.HealthEvent += SetNormalizedValue;
        cug.OnActorDead += HideElement;

        if (cug is ChampionController)
        {
            (cug as ChampionController).OnChampionRevive += ShowElement;
        }

        bar.fillAmount = 1;
        _group.alpha = 1;
    }

    public override void SetColor(Color color = default)
    {
        // The color argument is ignored. An unlisted tag keeps the previous colour, which is white
        // at first.
        switch (cug.tag)
        {
            case "Player":
                barColor = new Color(0.239f, 0.913f, 0.098f);
                break;
            case "Allies":
                barColor = new Color(0.355f, 0.718f, 0.943f);
                break;
            case "Enemies":
                barColor = new Color(0.952f, 0.328f, 0.357f);
                break;
            case "Monsters":
                barColor = new Color(0.952f, 0.328f, 0.357f);
                break;
        }

        bar.color = barColor;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        cug.OnSelfDestroy -= DestroyElement;
        cug.HealthEvent -= SetNormalizedValue;
        cug.OnActorDead -= HideElement;

        if (cug is ChampionController)
        {
            (cug as ChampionController).OnChampionRevive -= ShowElement;
        }
    }

    public void SetNormalizedValue(int health, float healthNormalized)
    {
        // At 0 health the fill keeps its last value while the text still updates. For example,
        // (350, 0.35) gives a fill of 0.35 and the text 350.
        if (health > 0)
        {
            bar.fillAmount = healthNormalized;
        }

        if (hpText != null)
        {
            hpText.text = health.ToString();
        }
    }
}
