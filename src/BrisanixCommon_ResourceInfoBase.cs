/*
 * Base for resource display components. Awake fills desc with a new GUID, this component, the
 * resource type and the value type. Start then registers desc with LogicResource and calls the
 * overridable RefreshView.
 */
using UnityEngine;
using System;
using TALDAREN;
using TALDAREN.Logic;

public class BrisanixCommon_ResourceInfoBase : MonoBehaviour
{
	public BrisanixResourceValueType setType;
	public BrisanixResourceValueCounter animationType = BrisanixResourceValueCounter.NoCounter;
	public ResourceLabelDesc desc = new ResourceLabelDesc();
	public ResourceType type = ResourceType.Gold;

	protected void Awake()
	{
		desc.guid = Guid.NewGuid().ToString();
		desc.compInfoBase = GetComponent<BrisanixCommon_ResourceInfoBase>();
		desc.type = type;
		desc.valueType = setType;
	}

	protected void Start()
	{
		LogicResource.instance.Register(desc);
		RefreshView();
	}



	public virtual void RefreshView() {}
}
