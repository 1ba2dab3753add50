/*
 * Sets and clears attribute bits on objects that touch a trigger collider. On enter, exit or both,
 * it finds an AttributedComponent on the other collider and ORs in one int mask, then clears the
 * bits of another. AttributeMask wraps an int bit mask, with implicit conversions both ways, so
 * the serialized int fields can be read as masks. AttributePropertyAttribute tags those int fields
 * and can carry an optional label.
 */
using System;
using UnityEngine;

namespace Apex.Common
{
	[AddComponentMenu("Apex/Triggers/Attribute Manipulating Trigger")]
	public class AttributeManipulatingTrigger : UnityEngine.MonoBehaviour
	{
		public AttributeMask applies { get { return this._applies; } set { this._applies = value; } }
		public AttributeMask removes { get { return this._removes; } set { this._removes = value; } }

		[AttributeProperty]
		[UnityEngine.SerializeField]
		private int _applies;
		[AttributeProperty]
		[UnityEngine.SerializeField]
		private int _removes;

		public Trigger updateOn = Trigger.Both;

		public enum Trigger
		{
			OnEnter = 0x0000001,
			OnExit = 0x0000002,
			Both = 0x0000003,
		}

		private static void Apply(UnityEngine.Collider other, int apply, int remove)
		{
			var attributedComponent = other.GetComponent<AttributedComponent>();
			// Colliders without an AttributedComponent are ignored.
			if (attributedComponent == null)
				return;
			attributedComponent.attributes |= apply;
			// Clearing runs after setting, so a bit present in both masks ends up cleared.
			attributedComponent.attributes &= ~remove;
		}

		private void OnTriggerEnter(UnityEngine.Collider other)
		{
			// OnEnter and Both share bit 0x1, so both of them act on enter.
			if ((updateOn & Trigger.OnEnter) > 0)
				Apply(other, _applies, _removes);
		}

		private void OnTriggerExit(UnityEngine.Collider other)
		{
			// With OnExit alone, exit applies the masks as given. With Both, exit swaps them to
			// undo the enter. For example, with applies 0x04 and removes 0x08, enter sets 0x04 and
			// clears 0x08, and exit sets 0x08 and clears 0x04.
			if (updateOn == Trigger.OnExit)
				Apply(other, _applies, _removes);
			else if ((updateOn & Trigger.OnExit) > 0)
				Apply(other, _removes, _applies);
		}
	}

	public struct AttributeMask : IEquatable<AttributeMask>
	{
		public static readonly AttributeMask None = 0;
		public static readonly AttributeMask All = ~0;

		// The game's own attributes. SyncroState and SyncroStateAction give the same finder ~(Player | Unit) and ~0x11.
		public static readonly AttributeMask Player = 0x01;
		public static readonly AttributeMask Default = 0x02;
		public static readonly AttributeMask Enemy = 0x04;
		public static readonly AttributeMask Dynamic = 0x08;
		public static readonly AttributeMask Unit = 0x10;
		public static readonly AttributeMask NonWalkable = 0x20;

		public int value;

		public bool Equals(AttributeMask other) { return this == other; }

		public override bool Equals(object obj)
		{
			if (!(obj is AttributeMask))
				return false;
			return (((AttributeMask)obj).value == value);
		}

		public override int GetHashCode() { return value.GetHashCode(); }

		public static implicit operator int(AttributeMask mask) { return mask.value; }

		/// <summary>
		/// This conversion lets the static masks above be initialised straight from int literals.
		/// </summary>
		public static implicit operator AttributeMask(int val) { return new AttributeMask { value = val }; }

		public static bool operator ==(AttributeMask me, AttributeMask other) { return me.value == other.value; }
		public static bool operator !=(AttributeMask me, AttributeMask other) { return me.value != other.value; }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class AttributePropertyAttribute : PropertyAttribute
	{
		public AttributePropertyAttribute(string label)
		{
			this.label = label;
		}

		public AttributePropertyAttribute()
		{ }

		public string label { get; private set; }
	}
}
