// Stand-in for Apex Path's DynamicObstacleBase: a component that blocks the grid cells it covers, updated on request or at an interval.
using Apex.Common;
using UnityEngine;

namespace Apex.WorldGeometry
{
	public abstract class DynamicObstacleBase : MonoBehaviour, IDynamicObstacle
	{
		public enum UpdateMode
		{
			OnRequest,
			OnInterval,
		}

		public UpdateMode updateMode = UpdateMode.OnRequest;
		public float updateInterval = 0.1f;
		public bool useGridObstacleSensitivity = true;
		public bool causesReplanning = true;

		[SerializeField]
		private int _exceptionsMask;

		protected Transform _transform;

		private bool _started;
		private bool _active = true;
		private float _nextUpdate;
		private Vector3 _lastPosition;
		private Vector3 _velocity;

		public AttributeMask exceptionsMask
		{
			get { return _exceptionsMask; }
			set { _exceptionsMask = value; }
		}

		public Vector3 position
		{
			get { return _transform != null ? _transform.position : transform.position; }
		}

		public Vector3 GetVelocity()
		{
			return _velocity;
		}

		public void Toggle(bool active)
		{
			_active = active;
			UpdateCells(active);
		}

		public void ActivateUpdates(float? interval, bool repeat)
		{
			if (interval.HasValue) updateInterval = interval.Value;
			if (repeat) updateMode = UpdateMode.OnInterval;
			_active = true;
			UpdateCells(true);
		}

		protected virtual void OnAwake()
		{
		}

		protected virtual void OnStartAndEnable()
		{
			_lastPosition = _transform.position;
		}

		public abstract void RenderVisualization();

		protected abstract void UpdateCells(bool block);

		protected void Awake()
		{
			_transform = transform;
			OnAwake();
		}

		protected void Start()
		{
			_started = true;
			OnStartAndEnable();
		}

		protected void OnEnable()
		{
			if (_started) OnStartAndEnable();
		}

		protected void OnDisable()
		{
			UpdateCells(false);
		}

		protected void Update()
		{
			float dt = Time.deltaTime;
			var pos = _transform.position;
			_velocity = dt > 0f ? (pos - _lastPosition) / dt : Vector3.zero;
			_lastPosition = pos;
			if (updateMode == UpdateMode.OnInterval && _active && Time.time >= _nextUpdate) {
				_nextUpdate = Time.time + updateInterval;
				UpdateCells(true);
			}
		}
	}
}
