/*
 * World-geometry contracts: dynamic obstacles, grid sources, height maps and portal actions with
 * their factory, plus the Axis, PortalDirection and PortalType enums. IPositioned is the shared
 * base through which obstacles and portal endpoints expose a position.
 */
using System;
using Apex.Common;
using Apex.PathFinding.MoveCost;
using UnityEngine;

namespace Apex.WorldGeometry
{
    public enum Axis
    {
        /// <summary>
        /// Zero is the default of an unset Axis, so an uninitialised field reads as None.
        /// </summary>
        None = 0,
        X = 1,
        Y = 2,
        Z = 3
    }

    public interface IDynamicObstacle : IPositioned
    {
        AttributeMask exceptionsMask { get; }

        /// <summary>
        /// The interval is nullable, so the signature lets callers pass null instead of a number;
        /// repeat is a separate flag.
        /// </summary>
        void ActivateUpdates(float? interval, bool repeat);

        void Toggle(bool active);
    }

    public interface IGridSource
    {
        IGrid grid { get; }
    }

    public interface IHeightMap
    {
        Bounds bounds { get; }

        bool isGridBound { get; }

        float SampleHeight(Vector3 position);

        bool Contains(Vector3 pos);
    }

    public interface IPortalAction
    {
        /// <summary>
        /// Returns void, so completion can be reported only through callWhenComplete.
        /// </summary>
        void Execute(Transform unit, PortalCell from, IPositioned to, Action callWhenComplete);

        int GetActionCost(IPositioned from, IPositioned to, IMoveCost costProvider);
    }

    public interface IPortalActionFactory
    {
        IPortalAction Create();
    }

    public interface IPositioned
    {
        Vector3 position { get; }
    }

    public enum PortalDirection
    {
        /// <summary>
        /// Twoway is zero and therefore the default for an unset PortalDirection.
        /// </summary>
        Twoway = 0,
        Oneway = 1
    }

    public enum PortalType
    {
        Shortcut = 0,
        Connector = 1
    }
}
