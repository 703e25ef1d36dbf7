/*
 * Mirrors the tunable camera settings of CameraController as plain public fields so that Unity's
 * JsonUtility can write and read them. CopyFrom pulls every one of the eighteen values from a
 * controller and returns the same object, which allows a one-line snapshot such as new
 * CameraConfigData().CopyFrom(controller). ApplyTo pushes the same eighteen values back in the
 * same order. A setting added to the controller reaches saved JSON only once it has a field here
 * and a line in both methods.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable data container for camera settings.
/// Used for JSON saving/loading and UI data transfer.
/// </summary>
[Serializable]
public class CameraConfigData
{
    // --- Boundaries ---
    public float DeadzoneWidthPercent;
    public float DeadzoneHeightPercent;
    public float MaxOffset;

    // --- Movement Physics ---
    public float SmoothTime;
    public float MinCameraSpeed;
    public float MaxCameraSpeed;
    public float CameraAcceleration;
    public float DecelerationDistance;
    public float DecelerationExponent;

    // --- Out of Bounds ---
    public float OuterBoxWidthPercent;
    public float OuterBoxHeightPercent;
    public float ScreenLimitOffsetX;
    public float ScreenLimitOffsetY;

    // --- MMB Settings ---
    public float BoundaryShiftSpeed;
    public float BoundaryReturnDuration;
    public float MMBSmoothTime;
    public float MMBEdgeThreshold;

    // --- Setup ---
    public Vector2 InitialDynamicOffset;

    /// <summary>
    /// Copies settings FROM the controller TO this config object.
    /// </summary>
    public CameraConfigData CopyFrom(CameraController controller)
    {
        // Values are read straight from the controller's public fields. A null controller throws
        // NullReferenceException on this first line, before anything is copied.
        DeadzoneWidthPercent = controller.DeadzoneWidthPercent;
        DeadzoneHeightPercent = controller.DeadzoneHeightPercent;
        MaxOffset = controller.MaxOffset;
        SmoothTime = controller.SmoothTime;
        MinCameraSpeed = controller.MinCameraSpeed;
        MaxCameraSpeed = controller.MaxCameraSpeed;
        CameraAcceleration = controller.CameraAcceleration;
        DecelerationDistance = controller.DecelerationDistance;
        DecelerationExponent = controller.DecelerationExponent;
        OuterBoxWidthPercent = controller.OuterBoxWidthPercent;
        OuterBoxHeightPercent = controller.OuterBoxHeightPercent;
        ScreenLimitOffsetX = controller.ScreenLimitOffsetX;
        ScreenLimitOffsetY = controller.ScreenLimitOffsetY;
        BoundaryShiftSpeed = controller.BoundaryShiftSpeed;
        BoundaryReturnDuration = controller.BoundaryReturnDuration;
        MMBSmoothTime = controller.MMBSmoothTime;
        MMBEdgeThreshold = controller.MMBEdgeThreshold;
        InitialDynamicOffset = controller.InitialDynamicOffset;
        // Returning this lets a caller create and fill a snapshot in one expression, as
        // CameraTweakerUI does for its defaults and when saving.
        return this;
    }

    /// <summary>
    /// Copies settings FROM this config object TO the controller.
    /// </summary>
    public void ApplyTo(CameraController controller)
    {
        // Values are assigned unchecked. The Range attributes on the controller only constrain the
        // Inspector, so a file holding 1.5 for DeadzoneWidthPercent lands as 1.5. When this object
        // came from JsonUtility.FromJson, any key missing from the file is 0 here and overwrites
        // the controller's value.
        controller.DeadzoneWidthPercent = DeadzoneWidthPercent;
        controller.DeadzoneHeightPercent = DeadzoneHeightPercent;
        controller.MaxOffset = MaxOffset;
        controller.SmoothTime = SmoothTime;
        controller.MinCameraSpeed = MinCameraSpeed;
        controller.MaxCameraSpeed = MaxCameraSpeed;
        controller.CameraAcceleration = CameraAcceleration;
        controller.DecelerationDistance = DecelerationDistance;
        controller.DecelerationExponent = DecelerationExponent;
        controller.OuterBoxWidthPercent = OuterBoxWidthPercent;
        controller.OuterBoxHeightPercent = OuterBoxHeightPercent;
        controller.ScreenLimitOffsetX = ScreenLimitOffsetX;
        controller.ScreenLimitOffsetY = ScreenLimitOffsetY;
        controller.BoundaryShiftSpeed = BoundaryShiftSpeed;
        controller.BoundaryReturnDuration = BoundaryReturnDuration;
        controller.MMBSmoothTime = MMBSmoothTime;
        controller.MMBEdgeThreshold = MMBEdgeThreshold;
        controller.InitialDynamicOffset = InitialDynamicOffset;
    }
}
