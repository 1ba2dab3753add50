using UnityEngine;
using System.Collections.Generic;
using Apex.Common;
using Apex.PathFinding;

/// <summary>
///  ナビゲーションユニット
///  Asks NavigationPathFinder for a route to a target or a position and walks it point by point,
///  through CharacterMove, or, with notDirectMove, by leaving the next point for the owner to steer to.
/// </summary>
public class NavigationUnit : MonoBehaviour {
	/// <summary>Distance at which a route point counts as reached.</summary>
	public float arrivalDistance = 0.3f;
	/// <summary>How far a followed target may move before the route is searched again.</summary>
	public float replanDistance = 1.0f;
	public bool preventOffGridNavigation = true;
	public bool notDirectMove = false;

	public int floorID { get; private set; }
	public bool saveArrive { get; private set; }
	/// <summary>次の経路点へ向かう時</summary>
	public event System.Action<Vector3> onMoveTo;
	/// <summary>経路の終わりに着いた時</summary>
	public event System.Action onArrive;
	public Vector3 saveDestinationForNotDirectMove { get; private set; }
	public bool saveDestinationForNotDirectMoveUsed { get; private set; }
	public IPathRequest currentRequest { get; private set; }
	public Path currentPath { get; private set; }

	private readonly NavigationPathFinder pathFinder = new NavigationPathFinder();
	private CharacterMove characterMove;
	private Transform target;
	private Vector3 targetPosition;
	private bool waiting;
	private float waitUntil = -1f;

	public AttributeMask attributes {
		get { return pathFinder.attributes; }
		set { pathFinder.attributes = value; }
	}

	private void Awake() {
		saveArrive = true;
		saveDestinationForNotDirectMoveUsed = true;
		characterMove = GetComponent<CharacterMove>();
	}

	public void SetFloor(int floorID) {
		this.floorID = floorID;
	}

	public void SetArrive(bool flag) {
		saveArrive = flag;
	}

	public void SetTarget(Transform target) {
		this.target = target;
		if (target != null) {
			RequestRoute(target.position);
		}
	}

	public void SetTargetPosition(Vector3 position) {
		target = null;
		RequestRoute(position);
	}

	public void Stop() {
		target = null;
		currentPath = null;
		currentRequest = null;
		saveDestinationForNotDirectMoveUsed = true;
		if (characterMove != null && !notDirectMove) {
			characterMove.SetDestination(transform.position);
		}
	}

	/// <summary>Holds still until Resume.</summary>
	public void Wait() {
		waiting = true;
		waitUntil = -1f;
	}

	/// <summary>Holds still for the given seconds.</summary>
	public void Wait(float seconds) {
		waiting = true;
		waitUntil = Time.time + seconds;
	}

	public void Resume() {
		waiting = false;
	}

	/// <summary>Length of the rest of the route from the given position; 0 with no route.</summary>
	public float RouteDistance(Vector3 from) {
		var points = RoutePoints(from);
		float total = 0f;
		for (int i = 1; i < points.Count; ++i) {
			total += Vector3.Distance(points[i - 1], points[i]);
		}
		return total;
	}

	/// <summary>The point of the route that lies the given distance back from its end.</summary>
	public Vector3 MovebackRoute(Vector3 from, float distance) {
		var points = RoutePoints(from);
		for (int i = points.Count - 1; i > 0; --i) {
			float segment = Vector3.Distance(points[i - 1], points[i]);
			if (distance <= segment) {
				return Vector3.Lerp(points[i], points[i - 1], segment > 0f ? distance / segment : 0f);
			}
			distance -= segment;
		}
		return points[0];
	}

	/// <summary>Points along the route, every half metre, from the given distance back from its end up to the end.</summary>
	public IEnumerable<Vector3> EnumPath(Vector3 from, float startDistance) {
		const float step = 0.5f;
		for (float d = Mathf.Min(startDistance, RouteDistance(from)); d >= 0f; d -= step) {
			yield return MovebackRoute(from, d);
		}
	}

	private List<Vector3> RoutePoints(Vector3 from) {
		var points = new List<Vector3>();
		points.Add(from);
		if (currentPath != null) {
			foreach (var p in currentPath) {
				points.Add(p.position);
			}
		}
		return points;
	}

	private void RequestRoute(Vector3 position) {
		targetPosition = position;
		currentRequest = null;
		pathFinder.preventOffGridNavigation = preventOffGridNavigation;
		pathFinder.RequestPath(transform.position, position, gameObject.layer);
		if (pathFinder.isResult) {
			pathFinder.ConsumeResult();
			var result = pathFinder.pathResult;
			if (result.status == PathingStatus.Complete && pathFinder.path.count > 0) {
				currentPath = pathFinder.path;
				saveArrive = false;
				return;
			}
		}
		currentPath = null;
		saveArrive = true;
	}

	private void Update() {
		if (waiting) {
			if (waitUntil < 0f || Time.time < waitUntil) return;
			waiting = false;
		}

		if (target != null && (target.position - targetPosition).sqrMagnitude > replanDistance * replanDistance) {
			RequestRoute(target.position);
		}

		if (currentPath == null) return;

		var here = transform.position;
		while (currentPath.count > 0) {
			var next = currentPath.PeekFront(0).position;
			var flat = new Vector3(next.x - here.x, 0f, next.z - here.z);
			if (flat.magnitude > arrivalDistance) break;
			currentPath.Pop();
		}

		if (currentPath.count == 0) {
			currentPath = null;
			saveArrive = true;
			saveDestinationForNotDirectMoveUsed = true;
			if (onArrive != null) onArrive();
			return;
		}

		var point = currentPath.PeekFront(0).position;
		if (onMoveTo != null) onMoveTo(point);
		if (notDirectMove) {
			saveDestinationForNotDirectMove = point;
			saveDestinationForNotDirectMoveUsed = false;
		} else if (characterMove != null) {
			characterMove.SetDestination(point);
		}
	}
}
