/*
 * Requests paths from the Apex path service and hands back the result. RequestPath builds a
 * request under a lock, copies this object's options onto it, and queues it. The service then
 * calls ConsumePathResult, which stores the result only if it answers the newest request. A caller
 * either polls isResult and then calls ConsumeResult, or runs SearchCoroutine, which does both.
 * ConsumeResult moves the result into pathResult and path.
 */
using System;
using System.Collections;
using UnityEngine;
using Apex.Common;
using Apex.PathFinding;
using Apex.Services;

public class NavigationPathFinder : IInjectPathFinderOptions, INeedPath {
    public int                          pathingPriority                 = 0;
    public int                          maxEscapeCellDistanceIfOriginBlocked = 32;
    public bool                         usePathSmoothing                = true;
    public bool                         allowCornerCutting              = false;
    public bool                         preventOffGridNavigation        = true;
    public bool                         preventDiagonalMoves            = false;
    public bool                         navigateToNearestIfBlocked      = true;
    [AttributeProperty]
    public int Attribute;

    readonly System.Object _syncLock = new System.Object();
    IPathRequest                        _pendingPathRequest             = null;
    Apex.PathFinding.PathResult         _pendingResult                  = null;
    public float _radius = 0.25f;
    Apex.PathFinding.Path               _currentPath                    = null;

    #region forManagedPathFinder
    void INeedPath.ConsumePathResult(Apex.PathFinding.PathResult result) {
        lock(_syncLock) {
            // RequestPath replaces the pending request, so a result for an earlier request is
            // dropped here and never reaches isResult.
            if (!ReferenceEquals(result.originalRequest, _pendingPathRequest))
                return;

            _pendingResult = result;
            _pendingPathRequest = null;
        }
    }

    public float radius
    {
        get { return _radius; }
    }

    public PathResult pathResult {
        get;
        private set;
    }

    public AttributeMask attributes {
        // Attribute holds the bitwise complement of the mask. For example, Attribute 0 reads as a
        // mask with every bit set.
        get { return (AttributeMask)~Attribute; }
        set { Attribute = ~(int)value; }
    }
    #endregion



    public bool isResult {
        get {
            return _pendingResult != null;
        }
    }
    public Apex.PathFinding.Path path {
        get {
            return _currentPath;
        }
    }
    
    // Waits until the result has been produced
    public IEnumerator SearchCoroutine(Vector3 from, Vector3 to, int layer) {
        RequestPath(from, to, layer);
        // Polls once per frame until ConsumePathResult has stored the result for this request.
        while(_pendingResult == null)
            yield return null;
        ConsumeResult();
    }
    
    // Doesn't wait for results. You'll need to check "isResult" every frame
    public void RequestPath(Vector3 from, Vector3 to, int layer) {
        lock(_syncLock) {
            // Clears any unconsumed result, so isResult stays false until this request's answer
            // arrives.
            _pendingResult = null;
            _pendingPathRequest = new BasicPathRequest {
                from = from,
                to = to,
                requester = this,
                layer = layer,
            };
            // The options are copied when the request is built, so later field changes affect only
            // later requests.
            InjectPathFinderOptions(_pendingPathRequest);
        }
        GameServices.pathService.QueueRequest(_pendingPathRequest, pathingPriority);
    }
    public void ConsumeResult() {
        lock (_syncLock) {
            pathResult = _pendingResult;
            _pendingResult = null;
        }

        // Requires isResult to be true first; otherwise pathResult is null at this point.
        _currentPath = pathResult.path;
        // The first point of the route is removed when the result holds a path.
        if (_currentPath != null)
            _currentPath.Pop();
    }
    
    /// <summary>
    /// RequestPath calls this inside its lock before queueing the request.
    /// </summary>
    public void InjectPathFinderOptions(IPathRequest request) {
        request.maxEscapeCellDistanceIfOriginBlocked = maxEscapeCellDistanceIfOriginBlocked;
        request.usePathSmoothing = usePathSmoothing;
        request.allowCornerCutting = allowCornerCutting;
        request.preventOffGridNavigation = preventOffGridNavigation;
        request.preventDiagonalMoves = preventDiagonalMoves;
        request.navigateToNearestIfBlocked = navigateToNearestIfBlocked;
    }

}
