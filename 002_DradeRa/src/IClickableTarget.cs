/*
 * Handles a click that carries an optional KeyAction, which defaults to KeyAction.none, and
 * handles a destroy request.
 */
using UnityEngine;

public interface IClickableTarget
{
    void OnClick(KeyAction keyAction = KeyAction.none);
    void ToDestroy();
}
