using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// control panel of the caroulsel
public class Carousel : MonoBehaviour
{
    // reference on the panel that holds the slides
    [SerializeField] private RectTransform _content;

    // references to the tag used to navigate in the carousel
    [Space] [SerializeField] private CarouselTag[] _tags;
    
    // buttons to navigate from a slide to the other ones
    [Space] [SerializeField] private Selectable _leftButton;
    [SerializeField] private Selectable _rightButton;
    
    [Space] public float speed = 1.0f;
    public float waitSeconds = 5.0f;
    
    /// <summary>
    /// -1 means not initialized yet; Initialize sets it to 0.
    /// </summary>
    private int _itemId = -1;

    // begin with a preposterously big number
    private float _nextTime = float.MaxValue;

    // track the last index to see progress
    private int _lastLargestTagId = -1;

    // did we saw every one tag?
    private bool _isEnd;
        
    // event and action
    [Space] public UnityEvent onEndCaroulse;
    
    // for internal use
    private int _maxTagId;
    /// <summary>
    /// _position is the panel position used between moves, so its x is always where the last move
    /// ended.
    /// </summary>
    private Vector3 _position;
    private float _wide;
    private Coroutine _coroutine;
    
    void Start()
    {
        Initialize();
    }

    // timer for animation
    private void LateUpdate()
    {
        // move to the next slide automatically once the waiting time is over
        if (Time.unscaledTime >= _nextTime && _coroutine == null && _itemId < _maxTagId)
        {
            OnNextItem();
        }
    }

    // init the values
    public void Initialize()
    {
        // The panel holds every slide side by side, so its width divided by the tag count is one
        // slide's width.
        _wide = _content.sizeDelta.x;
        _position = _content.localPosition;
        _position.x = 0;
        _content.localPosition = _position;

        _leftButton.gameObject.SetActive(false);
        _rightButton.gameObject.SetActive(true);

        _itemId = 0;
        _lastLargestTagId = 0;
        // The number of slides is taken from the number of tags, so every slide needs exactly one
        // tag.
        _maxTagId = _tags.Length - 1;
        _nextTime = Time.unscaledTime + waitSeconds;
        
        // give a state to the tags
        CheckTags();

        // allow to skip only the case where a remote configuration lead to have only one slide in the carousel
        if(_maxTagId == 0)
        {
            OnEndCarousel();
            return;
        }
        
        _isEnd = false;
    }

    public void OnNextItem()
    {
        OnItemId(_itemId + 1);
    }

    public void OnBackItem()
    {
        OnItemId(_itemId - 1);
    }

    public void OnTag(CarouselTag tag)
    {
        if (tag == null) return;

        int length = _tags.Length;

        // A tag not found in the array keeps int.MaxValue, which fails the check below and is
        // ignored.
        int id = int.MaxValue;
        
        // loop through tags
        for (int i = 0; i < length; i++)
        {
            // index of the arg tag in the array
            if (tag == _tags[i])
            {
                id = i;
                break;  //<-- all cases are already covered with a valid id
            }
        }

        // only jump to a tag that was already reached
        if (id <= _lastLargestTagId)
        {
            OnItemId(id);
        }
    }

    public void OnItemId(int id)
    {
        // don't do anything if an animation is in progress
        // or if the tag to jump to is inconsistent
        if(_coroutine != null || id == _itemId || id < 0 || id > _maxTagId) return;

        _coroutine = StartCoroutine(MoveContentCoroutine(id));
    }

    // gradual movement of the content panel to reach the position bound to the tag
    private IEnumerator MoveContentCoroutine(int id)
    {
        // Each manual or automatic move resets the auto advance timer.
        _nextTime = Time.unscaledTime + waitSeconds;

        // init animation variables
        float startPosition = _position.x;
        // For example a width of 3000 with 3 tags puts slide 2 at x = -2000.
        float endPosition = -_wide * id / _tags.Length;
        float progress = 0;

        // The move takes about 1/speed seconds in scaled time, unlike the unscaled timer, so it
        // stops while time is paused.
        while (progress < 1)
        {
            // increment the progress
            progress += Time.deltaTime * speed;

            // calculate the next position
            _position.x = Mathf.Lerp(startPosition, endPosition, EasingUtil.CubicEasing(progress));
            
            // move the content panel
            _content.localPosition = _position;
            
            // continue until all the intermediate positions are travelled
            yield return null;
        }

        // make sure to set the exact destination
        _position.x = endPosition;
        _content.localPosition = _position;
     
        // finalize the move to a specific tag
        SetItemId(id);
    }

    // make sure to assign the id to where the carousel is finally
    private void SetItemId(int id)
    {
        _itemId = id;
        // Only the furthest slide reached opens tags for jumping back.
        if (_itemId > _lastLargestTagId)
        {
            _lastLargestTagId = _itemId;
        }
        
        // final cleanup after movement to a specific tag

        // stop the coroutine
        _coroutine = null;
        
        // see if back and next button should be active
        _leftButton.gameObject.SetActive( _itemId > 0 );
        _rightButton.gameObject.SetActive(id < _maxTagId);
        
        // change the color of the tags
        CheckTags();
        
        // the user reached the last tab and now the carousel can be skipped automatically
        if(!_isEnd && _lastLargestTagId == _maxTagId)
        {
            OnEndCarousel();
        }
    }
    
    // check state of all tags
    private void CheckTags()
    {
        int length = _tags.Length;
        
        // loop through tags to set them off, on or back state
        for (int i = 0; i < length; i++)
        {
            // The current slide is on, slides not yet reached are off, and slides already passed
            // are back.
            if (i == _itemId) //<-- current id
            {
                _tags[i].SetState(CarouselTag.State.on);
            }
            else if(i > _lastLargestTagId)
            {
                _tags[i].SetState(CarouselTag.State.off);
            }
            else
            {
                _tags[i].SetState(CarouselTag.State.back);
            }
        }
    }

    public void OnEndCarousel()
    {
        _isEnd = true;
            
        onEndCaroulse?.Invoke();
    }
}
