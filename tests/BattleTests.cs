using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleTests : IDisposable
	{
		readonly PhotonView launcherView;

		public BattleTests()
		{
			Engine.Reset();
			GameObject info = new GameObject("GameInfo");
			info.AddComponent<GameInfoBrisanix>().roomID = "room1";
			PhotonNetwork.ConnectToBestCloudServer(GameInfoBrisanix.PhotonVersion);
			PhotonNetwork.CreateRoom("room1");
			new GameObject("RPCManager").AddComponent<RPCManager>().photonView.viewID = 1;

			GameObject arrowPrefab = Engine.CreateAsset("arrow");
			arrowPrefab.AddComponent<Projectile>().speed = 3f;
			GameObject archer = new GameObject("archer");
			archer.transform.position = new Vector3(1f, 0f, 2f);
			launcherView = archer.AddComponent<PhotonView>();
			launcherView.viewID = PhotonNetwork.AllocateViewID();
			Launcher launcher = archer.AddComponent<Launcher>();
			launcher.projectilePrefab = arrowPrefab;
			launcher.launchPoint = archer.transform;
			Engine.Step();
		}

		public void Dispose()
		{
			PhotonNetwork.Disconnect();
			Engine.Step();
		}

		[Fact]
		public void RpcToAllRunsTheLaunchersFireClientSideAndItsProjectileFlies()
		{
			RPCManager.RPC(launcherView, "FireClientSide", PhotonTargets.All, 0, 1);

			GameObject arrow = GameObject.Find("arrow(Clone)");
			Assert.NotNull(arrow);
			Assert.Equal(new Vector3(1f, 0f, 2f), arrow.transform.position);
			Engine.Step(0.5f);
			Engine.Step(0.5f);
			Assert.Equal(new Vector3(1f, 0f, 5f), arrow.transform.position);
		}

		[Fact]
		public void RpcToOthersRunsNothingOnThisClient()
		{
			RPCManager.RPC(launcherView, "FireClientSide", PhotonTargets.Others, 0, 1);
			Engine.Step();
			Engine.Step();

			Assert.Null(GameObject.Find("arrow(Clone)"));
		}

		[Fact]
		public void PositionSyncRpcCarriesItsVectorAndRotationToThisClient()
		{
			launcherView.gameObject.AddComponent<CharacterStatus>();
			ActorCtrl actor = launcherView.gameObject.AddComponent<ActorCtrl>();

			RPCManager.RPC(launcherView, "SyncPositionClientSide", PhotonNetwork.player, new Vector3(9f, 0f, 2f), Quaternion.Euler(0f, 90f, 0f));
			Assert.Equal(new Vector3(9f, 0f, 2f), actor.transform.position);
			Assert.Equal(90f, actor.transform.eulerAngles.y, 2);

			RPCManager.RPC(launcherView, "SyncPositionClientSide", PhotonTargets.All, new Vector3(1f, 0f, 2f), Quaternion.identity);
			Assert.Equal(new Vector3(1f, 0f, 2f), actor.transform.position);
			Assert.Equal(0f, actor.transform.eulerAngles.y, 2);
		}

		static CharacterStatus MakeFighter(string name, CommonDefine.EquipAttribute attribute, int attributeValue)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<PhotonView>().viewID = PhotonNetwork.AllocateViewID();
			CharacterStatus status = go.AddComponent<CharacterStatus>();
			status.isType = CommonDefine.UnitType.Player;
			status._Power = 100;
			status._defence = 10;
			status._MaxHP = 5000;
			status._HP = 4000;
			status.weaponAttribute = attribute;
			status.bodyAttribute = attribute;
			status.weaponAttributeValue = attributeValue;
			status.armorAttributeValue = attributeValue;
			return status;
		}

		[Fact]
		public void DamageFollowsTheElementCycleLessTheTargetsDefence()
		{
			new GameObject("glow").AddComponent<GlowSymbolTrapManager>();
			CharacterStatus fire = MakeFighter("fire", CommonDefine.EquipAttribute.Fire, 2);
			AttackInfo attack = new AttackInfo();

			int neutral = DamageUtil.CalcDamage(attack, fire, MakeFighter("plain", CommonDefine.EquipAttribute.NORMAL, 0)).damage;
			int strong = DamageUtil.CalcDamage(attack, fire, MakeFighter("forest", CommonDefine.EquipAttribute.Forest, 3)).damage;
			int weak = DamageUtil.CalcDamage(attack, fire, MakeFighter("water", CommonDefine.EquipAttribute.Water, 3)).damage;

			Assert.InRange(neutral, 90, 92);
			Assert.InRange(strong, 290, 292);
			Assert.InRange(weak, 60, 62);
		}
	}
}
