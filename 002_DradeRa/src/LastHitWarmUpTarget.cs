/*
 * A clickable target whose health drains from 100 at a random per-second rate. It reports success
 * when clicked below its threshold, and failure when clicked too early or drained to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class LastHitWarmUpTarget : BaseClickTarget {
    public bool clicked { get; private set; }
    public Delegates.VoidTDelegate<LastHitWarmUpTarget> onSucces;
    public Delegates.VoidTDelegate<LastHitWarmUpTarget> onFailure;

    private float _health = 100;
    /// <summary>
    /// False until Initialize runs and again once health reaches zero, so Update and OnClick do
    /// nothing in those states.
    /// </summary>
    private bool _alive;
    private float _thresHold;
    private float _healthDecay;
    private int gold = 21;
    private const float MAX_HEALTH = 100;

    public Image HealthBar;
    public Image ThresHold;
    protected override void Update()
    {
       if(_alive==false)return;
       // Health falls by the decay rate per second. The bar width is health over 100, so 50 health
       // gives 0.5.
       _health-=_healthDecay*Time.deltaTime;
       HealthBar.rectTransform.sizeDelta=new Vector2(_health/MAX_HEALTH,HealthBar.rectTransform.sizeDelta.y);
       if(_health<=0){
            _alive=false;
            onFailure?.Invoke(this);
       }
    }
    public override void OnClick(KeyAction key = KeyAction.none) {
        if(_alive==false)return;
        // Example with threshold 30 and decay 20 per second: after 3.5 s health is 30 and a click
        // fails, while after 4 s it is 20 and a click succeeds.
        if(_health>=_thresHold){
            onFailure?.Invoke(this);
            return ;
        }
        SpawnGold(gold,this.transform.position);
        onSucces?.Invoke(this);
    }

    public void Initialize(float minHealthDecay,float maxHealthDeacay,float thresHold)
    {
        _alive=true;
        _healthDecay=Random.Range(minHealthDecay,maxHealthDeacay);
        _thresHold=thresHold;
        // The threshold marker sits at threshold / 100 on the x axis, the same scale as the bar.
        ThresHold.rectTransform.anchoredPosition=new Vector2(thresHold/MAX_HEALTH,0f) ;
    } 
    private void SpawnGold(int gold,Vector3 position)
    {
        CanvasUIElementsSpawner.instance.InstantiateGold(gold, position ,true);
    }

}
