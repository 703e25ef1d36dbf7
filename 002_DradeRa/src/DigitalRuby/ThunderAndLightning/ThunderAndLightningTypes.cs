/*
 * Declares shared lightning types: camera-mode, quality-setting and custom-transform-state enums,
 * plus ICollisionHandler, which receives a GameObject, a particle collision event list and a
 * separate count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public enum CameraMode
    {
        Auto,
        Perspective,
        OrthographicXY,
        OrthographicXZ,
        Unknown
    }

    public interface ICollisionHandler
    {
        void HandleCollision(GameObject obj, List<ParticleCollisionEvent> collision, int collisionCount);
    }

    public enum LightningBoltQualitySetting
    {
        UseScript,
        LimitToQualitySetting
    }

    public enum LightningCustomTransformState
    {
        Started,
        Executing,
        Ended
    }
}
