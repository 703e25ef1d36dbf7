/*
 * Base for screen-space UI elements that follow an anchor child of an actor. Initialize must be
 * called first to bind the actor, find the anchor and measure the element; afterwards the element
 * is repositioned on each camera move, kept inside the screen edges, and destroyed when the actor
 * raises OnSelfDestroy.
 */
using UnityEngine;

public abstract class BaseUICanvasElement : MonoBehaviour, IMOBACanvasElement
{
    [SerializeField] protected CanvasGroup _group;
    protected Actor cug;
    private Transform _anchorTransform;
    [SerializeField] protected Vector2 _offset;
    private RectTransform _selfTransform;
    private Vector2 _elementSizes;

    protected abstract string AnchorStringName { get; }

    public virtual void Initialize(Actor actor)
    {
        cug = actor;
        // Ties the element's lifetime to the actor's self-destruction.
        cug.OnSelfDestroy += DestroyElement;

        SetColor();
        // Transform.Find with a plain name searches direct children only; a missing anchor makes
        // MoveElement do nothing.
        _anchorTransform = cug.transform.Find(AnchorStringName);

        _selfTransform = GetComponent<RectTransform>();
        // Half width and height in screen pixels, scaled by the element's local scale, used as
        // edge margins.
        _elementSizes = new Vector2((_selfTransform.rect.width / 2) * _selfTransform.localScale.x, (_selfTransform.rect.height / 2) * _selfTransform.localScale.y);
    }

    protected void OnEnable()
    {
        CameraController.OnMovedCamera += MoveElement;
    }

    protected virtual void OnDisable()
    {
        CameraController.OnMovedCamera -= MoveElement;
    }

    public virtual void SetColor(Color color = default) { return; }

    protected virtual void MoveElement()
    {
        if (!cug || !_anchorTransform)
            return;
        Vector3 screenPoint = CameraController.MainCamera.WorldToScreenPoint(_anchorTransform.transform.position);
        screenPoint.x = Mathf.Round(screenPoint.x);
        screenPoint.y = Mathf.Round(screenPoint.y);
        screenPoint.z = 0;

        // Near the top edge: slightly past the limit pins the element to it, further past flips it
        // below. Example with screen height 1080, half height 20 and offset 30: y 1075 becomes
        // 1060, y 1100 becomes 1050.
        if (screenPoint.y > Screen.height - _elementSizes.y)
        {
            if (screenPoint.y < (Screen.height - _elementSizes.y) + _offset.y)
                screenPoint.y = Screen.height - _elementSizes.y;
            else
                screenPoint.y -= _elementSizes.y + _offset.y;
        }
        else if (screenPoint.y < _elementSizes.y)
        {
            if (screenPoint.y > _elementSizes.y - _offset.y)
                screenPoint.y = _elementSizes.y;
            else
                screenPoint.y += _elementSizes.y + _offset.y;

        }

        // Same pin-or-shift rule for the right edge, using width and the x offset.
        if (screenPoint.x > Screen.width - _elementSizes.x)
        {
            if (screenPoint.x < (Screen.width - _elementSizes.x) + _offset.x)
                screenPoint.x = Screen.width - _elementSizes.x;
            else
                screenPoint.x -= _elementSizes.x + _offset.x;
        }
        else if (screenPoint.x < _elementSizes.x)
        {
            if (screenPoint.x > _elementSizes.x - _offset.x)
                screenPoint.x = _elementSizes.x;
            else
                screenPoint.x += _elementSizes.x + _offset.x;
        }

        transform.position = screenPoint;
    }

    public void ShowElement()
    {
        SetAlpha(1f);
    }
    
    public void HideElement()
    {
        SetAlpha(0f);
    }

    public void DestroyElement()
    {
        // Unity's overloaded null check makes calls after destruction do nothing.
        if (this != null)
        {
            Destroy(gameObject);
        }
    }
   
    public virtual void SetAlpha(float value)
    {
        if (_group.alpha != value)
        {
            _group.alpha = value;
        }
    }
}
