/*
 * Contract for handlers that receive a PathResult together with a SteerForPathComponent, with
 * processingOrder giving each handler an integer rank.
 */
using Apex.PathFinding;

namespace Apex.Steering.Components
{
    public interface IProcessPathResults
    {
        int processingOrder { get; }

        bool HandleResult(PathResult result, SteerForPathComponent steerer);
    }
}
