/*
 * Applies one scale to a set of pawn visuals. Sprite renderers stretch only their width, by the
 * scale's z. Listed objects take the whole vector as their local scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class PawnResizing : MonoBehaviour
{
    [SerializeField]
    private List<SpriteRenderer> _spriteRenderers;
    [SerializeField]
    private List<GameObject> _gameObjects;

    public void Resize(Vector3 scale)
    {
        foreach(var spriteRenderer in _spriteRenderers)
        {
            // This multiplies the current size rather than a stored original, so calling Resize
            // twice with z = 2 makes the width four times what it started as.
            spriteRenderer.size = new Vector2(spriteRenderer.size.x * scale.z, spriteRenderer.size.y);
        }

        foreach(var gameObject in _gameObjects)
        {
            gameObject.transform.localScale = scale;
        }
    }
}
