/*
 * Contracts for units and selectable objects, both of which expose a world position through
 * IPositioned; IUnit adds size, field of view and facing.
 */
using Apex.Common;
using Apex.WorldGeometry;
using UnityEngine;

namespace Apex.Units
{
    public interface ISelectable : IGameObjectComponent, IPositioned
    {
        bool selected { get; set; }

        void MarkSelectPending(bool pending);
    }

    public interface IUnit : IHaveAttributes, IPositioned
    {
        float radius { get; }

        float fieldOfView { get; }

        Vector3 forward { get; }
    }
}
