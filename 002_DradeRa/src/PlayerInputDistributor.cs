/*
 * Builds a champion's player input objects and drives them each frame. InitializeControllers
 * creates the item, mouse, spell and WASD input controllers and puts the active ones in a shared
 * list. It then builds the movement, cursor, outline and automatic-attack helpers and initializes
 * them. Update refreshes the cursor and outline, then updates each listed component.
 * SetMovementMode swaps the mouse and WASD controllers in that list, and the champion's input
 * toggle is forwarded to whatever the list holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInputDistributor : MonoBehaviour
{
    /// <summary>
    /// Only components in this list receive Update and toggle calls. Both movement controllers stay
    /// in their fields even when one of them is out of the list.
    /// </summary>
    private List<APlayerInputComponent> _playerInputComponents = new List<APlayerInputComponent>();

    private PlayerMovementAndAttackHandler _movementAndAttackHandler;

    private PlayerMouseInputController _mouseInputController;

    private PlayerSpellCasterInputController _spellCasterInputController;

    private PlayerItemsInputController _itemsInputController;

    private CursorHandler _cursorHandler;

    private OutlineHandler _outlineHandler;

    private PlayerAutomaticAttackSetter _automaticAttackSetter;

    private PlayerWASDInputController _wasdInputController;

    private ChampionController _championController;

    public PlayerMovementAndAttackHandler MovementAndAttackHandler => _movementAndAttackHandler;

    public PlayerMouseInputController MouseInputController => _mouseInputController;

    public PlayerSpellCasterInputController SpellCasterInputController => _spellCasterInputController;

    public PlayerItemsInputController ItemsInputController => _itemsInputController;

    public CursorHandler CursorHandler => _cursorHandler;

    public OutlineHandler OutlineHandler => _outlineHandler;

    public PlayerAutomaticAttackSetter AutomaticAttackSetter => _automaticAttackSetter;

    public void InitializeControllers(ChampionController controller) {
        _championController = controller;

        _itemsInputController = new PlayerItemsInputController(controller);

        _mouseInputController = new PlayerMouseInputController(controller);

        _spellCasterInputController = new PlayerSpellCasterInputController(controller, controller.SpellCasterManager);

        _playerInputComponents.Add(_itemsInputController);

        _playerInputComponents.Add(_spellCasterInputController);

        _wasdInputController = new PlayerWASDInputController(controller);

        // Only one movement controller is listed, chosen by the saved setting. Both are still
        // built, because PlayerMovementAndAttackHandler takes both.
        if (PlayerDB.userData.settings.UseWASDMovement) {
            _playerInputComponents.Add(_wasdInputController);
        }
        else {
            _playerInputComponents.Add(_mouseInputController);
        }

        CameraController cameraController = FindObjectOfType<CameraController>();
        if (cameraController != null) {
            cameraController.ApplySavedMode();
        }

        _movementAndAttackHandler = new PlayerMovementAndAttackHandler(controller, _mouseInputController, _wasdInputController);

        _cursorHandler = new CursorHandler(_movementAndAttackHandler, controller);

        _outlineHandler = new OutlineHandler(controller);

        _automaticAttackSetter = new PlayerAutomaticAttackSetter(controller);

        // The Initialize calls run only after every helper exists.
        _movementAndAttackHandler.Initialize();

        _spellCasterInputController.Initialize();

        _automaticAttackSetter.Initialize();

        // The subscription comes last, so toggles only reach a fully built list.
        controller.OnInputToggled += OnInputStatusChanged;
    }

    private void OnInputStatusChanged(bool value)
    {
        if (value) {
            InputEnabled();
        }
        else {
            InputDisabled();
        }
    }

    void Update()
    {
        // The null-conditional calls let Update run before InitializeControllers has been called.
        // The component list is empty then as well.
        _cursorHandler?.UpdateCursor();

        _outlineHandler?.UpdateOutline();

        foreach (var component in _playerInputComponents) {
            component.Update();
        }
    }

    public void SetMovementMode(bool useWasd, bool force = false)
    {
        // Without force, asking for the mode already saved does nothing. With force, the list
        // changes, the key map reload and the camera mode are applied again.
        if (!force && PlayerDB.userData.settings.UseWASDMovement == useWasd) {
            return;
        }

        PlayerDB.userData.settings.UseWASDMovement = useWasd;
        InputManager.LoadKeyMap();
        Debug.Log($"[PlayerInputDistributor] Switched Movement Mode. WASD: {PlayerDB.userData.settings.UseWASDMovement}");

        if (PlayerDB.userData.settings.UseWASDMovement) {
            if (!_playerInputComponents.Contains(_wasdInputController)) {
                _playerInputComponents.Add(_wasdInputController);
            }

            if (_mouseInputController != null && _playerInputComponents.Contains(_mouseInputController)) {
                _playerInputComponents.Remove(_mouseInputController);
            }
        }
        else {
            if (_wasdInputController != null && _playerInputComponents.Contains(_wasdInputController)) {
                _playerInputComponents.Remove(_wasdInputController);
            }

            if (_mouseInputController != null) {
                if (!_playerInputComponents.Contains(_mouseInputController)) {
                    _playerInputComponents.Add(_mouseInputController);
                }
                else {
                    Debug.Log("[PlayerInputDistributor] Mouse Controller already present in list.");
                }
            }
            else {
                Debug.LogError("[PlayerInputDistributor] MouseInputController is NULL!");
            }
        }

        CameraController cameraController = FindObjectOfType<CameraController>();
        if (cameraController != null) {
            cameraController.ApplySavedMode();
        }
    }

    private void InputDisabled()
    {
        // Only the listed components are told. A movement controller that is out of the list
        // misses the toggle.
        foreach (var component in _playerInputComponents) {
            component.OnInputDisabled();
        }
    }

    private void InputEnabled()
    {
        foreach (var component in _playerInputComponents) {
            component.OnInputEnabled();
        }
    }
}
