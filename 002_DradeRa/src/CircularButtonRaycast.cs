using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The filter reads pixels of the sprite shown on the Image, so both components must exist.
/// </summary>
[RequireComponent(typeof(Image), typeof(RectTransform))]
// Filter a mouse click position to only be valid if the sprite has alpha value
// Must Specify Texture Type > Advanced, and Read/Write Enabled
public class CircularButtonRaycast : MonoBehaviour, ICanvasRaycastFilter
{ 
    // stores the sprites from the image component
    private Sprite _sprite;

    void Start()
    {
        // The sprite is read once; a sprite assigned to the Image later is not seen by the filter.
        _sprite = GetComponent<Image>().sprite;
    }

    // check if a mouse click position is valid
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // Position of the mouse click, relative to the RectTransform pivot point
        RectTransform rt = (RectTransform)transform;
        // localPos is measured from the pivot, so adding pivot times size moves it to a 0..1 range
        // from the bottom left corner.
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out Vector2 localPos);

        // Computing the relative position between 0 and 1
        Vector2 relativeToSprite = new Vector2((localPos.x + rt.pivot.x * rt.rect.width) / rt.rect.width, (localPos.y + rt.pivot.y * rt.rect.height) / rt.rect.height);

        // we have to handle the case where the sprite croped from its original image
        Rect spriteRect = _sprite.textureRect;
        
        // Get the mouse click position on the image texture
        int x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * relativeToSprite.x);
        // For example a 100 by 100 rect with the pivot at its centre and a click at local (25, 0)
        // gives (0.75, 0.5), which maps into the sprite's region of the atlas texture.
        int y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * relativeToSprite.y);

        // GetPixel throws when the texture is not marked readable; the filter then removes itself
        // and later clicks are no longer shape filtered.
        try
        {
            // Check the actual pixel at the mouse click position
            return _sprite.texture.GetPixel(x, y).a > 0;
        }
        catch (UnityException) //<-- handle the case where the texture is not readable
        {
            // remove this script
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);

            return false;
        }
    }
}
