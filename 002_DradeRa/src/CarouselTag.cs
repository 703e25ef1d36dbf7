using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// to manage the display of tags and position the content panel
[RequireComponent(typeof(Image))]
public class CarouselTag : MonoBehaviour, IPointerClickHandler
{
    // components used
    private Image _image;
    private TMPro.TextMeshProUGUI _tmp;

    /// <summary>
    /// The off sprite is whatever the Image shows in the editor, taken in Awake.
    /// </summary>
    private Sprite _offSprite;
    [SerializeField] private Sprite _onSprite;
    [SerializeField] private Sprite _backSprite;
    
    [Space] public UnityEvent<CarouselTag> onClick;

    // all three states of a tag
    public enum State
    {
        off,
        on,
        back
    }

    // current state
    private State _state;

    // text color of each state
    private readonly Color _offColor = new Color(0.5f, 0.5f, 0.5f);
    private readonly Color _onColor = new Color(1f, 1f, 1f);
    private readonly Color _backColor = new Color(0.75f, 0.75f, 0.75f); 

    // awake
    void Awake()
    {
        _image = GetComponent<Image>();
        _offSprite = _image.sprite;
        // SetState needs a TextMeshProUGUI in the children; without one it throws on the color
        // change.
        _tmp = GetComponentInChildren<TMPro.TextMeshProUGUI>();
    }
    
    void Start()
    {

    }

    // change the visual of a tag depending on its state
    public void SetState(State state)
    {
        _state = state;
        
        // set the maching tag and color
        switch (state)
        {
            case State.off:
                _image.sprite = _offSprite;
                _tmp.color = _offColor;
                break;

            case State.on:
                _image.sprite = _onSprite;
                _tmp.color = _onColor;
                break;

            case State.back:
                _image.sprite = _backSprite;
                _tmp.color = _backColor;
                break;
        }
    }
    
    // mouse click event
    public void OnPointerClick(PointerEventData eventData)
    {
        // The carousel should listen to this event with its OnTag method, which jumps only to
        // slides already reached.
        onClick?.Invoke(this);  
    }
}
