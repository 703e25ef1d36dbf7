/*
 * Creates copies of GameObjects or Components that start inactive, without their scripts' Awake or
 * OnEnable running on the active original's state. The copy is made under a temporary inactive
 * parent, so it is inactive in the hierarchy from birth. The copy's own active flag is then
 * cleared, it is moved under the requested parent, and the temporary parent is destroyed. An
 * original that is already inactive is copied directly.
 */
using UnityEngine;

public static class InstantiationUtilities
{
    public static T InstantiateDisabled<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : UnityEngine.Object
    {
        if (!GetActiveState<T>(original))
        {
            return UnityEngine.Object.Instantiate<T>(original, parent, worldPositionStays);
        }

        // The temporary parent sits at identity under the requested parent, so the copy's local
        // pose matches what a direct Instantiate would give.
        var (coreGameObject, coreObjectTransform) = CreateDisabledCoreObject(parent);

        T instance = UnityEngine.Object.Instantiate<T>(original, coreObjectTransform, worldPositionStays);
        SetActiveState(instance, false);
        // The copy is reparented before the temporary object is destroyed, so that Destroy does
        // not take the copy with it.
        SetParent(instance, parent, worldPositionStays);

        UnityEngine.Object.Destroy(coreGameObject);

        return instance;
    }

    public static T InstantiateDisabled<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : UnityEngine.Object
    {
        if (!GetActiveState<T>(original))
        {
            return UnityEngine.Object.Instantiate<T>(original, position, rotation, parent);
        }

        var (coreGameObject, coreObjectTransform) = CreateDisabledCoreObject(parent);

        T instance = UnityEngine.Object.Instantiate<T>(original, position, rotation, coreObjectTransform);
        SetActiveState(instance, false);
        // The pose is given in world space under the temporary parent. That parent's world
        // transform equals the requested parent's, so keeping local values here also keeps the
        // world position and rotation.
        SetParent(instance, parent, false);

        UnityEngine.Object.Destroy(coreGameObject);

        return instance;
    }

    private static (GameObject, Transform) CreateDisabledCoreObject(Transform parent = null)
    {
        GameObject coreObject = new(string.Empty);
        coreObject.SetActive(false);
        Transform coreObjectTransform = coreObject.transform;
        coreObjectTransform.SetParent(parent, false);

        return (coreObject, coreObjectTransform);
    }

    /// <summary>
    /// Any object that is neither a GameObject nor a Component reports false, which sends it down
    /// the direct-Instantiate path.
    /// </summary>
    private static bool GetActiveState<T>(T @object) where T : UnityEngine.Object =>
        @object switch
        {
            GameObject obj => obj.activeSelf,
            Component obj => obj.gameObject.activeSelf,
            _ => false,
        };

    private static void SetActiveState<T>(T @object, bool state) where T : UnityEngine.Object
    {
        switch (@object)
        {
            case GameObject obj:
                obj.SetActive(state);
                break;
            case Component obj:
                obj.gameObject.SetActive(state);
                break;
        }
    }

    private static void SetParent<T>(T @object, Transform parent, bool worldPositionStays) where T : UnityEngine.Object
    {
        switch (@object)
        {
            case GameObject obj:
                obj.transform.SetParent(parent, worldPositionStays);
                break;
            case Component obj:
                obj.transform.SetParent(parent, worldPositionStays);
                break;
        }
    }
}
