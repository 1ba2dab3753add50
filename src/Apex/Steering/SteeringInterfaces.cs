/*
 * Steering contracts that split a moving unit into separate roles: speed limits and preferred
 * speed, movement by velocity, turning toward a heading, facing-orientation providers and
 * update-interval adjustment. Movers and turners are obtained through their factory interfaces
 * rather than constructed directly.
 */
using UnityEngine;

namespace Apex.Steering
{
    public interface IAdjustUpdateInterval
    {
        float GetUpdateInterval(Vector3 expectedVelocity, float unadjustedInterval);
    }

    public interface IControlFacingOrientation
    {
        void RegisterOrientationProvider(IProvideFacingOrientation p);

        void UnregisterOrientationProvider(IProvideFacingOrientation p);
    }

    public interface IDefineSpeed
    {
        float minimumSpeed { get; }

        float maximumSpeed { get; }

        void SignalStop();

        float GetPreferredSpeed(Vector3 currentMovementDirection);
    }

    public interface IMoveUnits
    {
        void Move(Vector3 velocity, float deltaTime);

        /// <summary>
        /// IMovingObject also declares a parameterless Stop, so a class implementing both
        /// interfaces gets one Stop method for the two unless it implements one of them explicitly.
        /// </summary>
        void Stop();
    }

    public interface IMoveUnitsFactory
    {
        IMoveUnits Create();
    }

    public interface IMovingObject
    {
        Vector3 velocity { get; }

        void Stop();
    }

    public interface IProvideFacingOrientation
    {
        FacingOrientation GetOrientation();
    }

    public interface ITurnUnits
    {
        void Turn(Vector3 desiredHeading, float desiredTurnSpeed);
    }

    public interface ITurnUnitsFactory
    {
        ITurnUnits Create();
    }
}
