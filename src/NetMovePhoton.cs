/*
 * Keeps a character's transform, HP and a few status flags in step over Photon's view
 * serialization. The owning client writes position, rotation, HP and a packed status int on each
 * serialize pass. Other clients read them back in the same order and keep the newest pose in a
 * one-slot target. While sync is on, Update eases the transform toward that target every frame.
 */
using UnityEngine;

public class NetMovePhoton : Photon.MonoBehaviour
{
	private const int NumMaxBuffer = 25;
	private const int SendRate = 10;
	private const double Interval = 0.1;    //1秒間に考えて10回送るから
	private const double RoundTrip = 0.2;	//往復で0.2秒かかるからとりあえずこうしてみた

	private const int comboBitFieldStart = 2;
	
	public bool sync = false ;	//同期するか

	//まずはコンポーネントを取得しておく
	CharacterStatus status;
	
	SyncData[] syncDataes = new SyncData[ 1 ] ;

	private void Awake()
	{
		status = GetComponent<CharacterStatus>();
		
		//初期化時点での値をずらし用のリストにつっこんでおく
		SyncData sd = new SyncData();
		sd.position = this.transform.position;
		sd.rotation = this.transform.rotation;

		// Seeding the slot with the spawn pose gives SyncLerp a valid target before the first
		// message arrives.
		syncDataes[0] = sd;
	}

	private void Update()
	{
		if (!photonView.isMine && sync)
		{
			Sync();
		}
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			//ここはデータ作成サイド
			Vector3 sendPosition = transform.position;
			Quaternion sendQuat = transform.rotation;
			int hp = status._HP;
			int sendStatus = PackStatus();

			stream.SendNext(sendPosition);
			stream.SendNext(sendQuat);
			stream.SendNext(hp);
			stream.SendNext(sendStatus);
		}
		else
		{
			SyncData sd = new SyncData();
			
			//ここはデータ受信サイド
			sd.position = (Vector3)stream.ReceiveNext();
			sd.rotation = (Quaternion)stream.ReceiveNext();
			// HP is applied on every received message, while the status bits below are applied
			// only for a non-owned view with sync on.
			status._HP = (int)stream.ReceiveNext();

			//ようやく送られた時間を受け取れるようになった
			sd.timestamp = info.timestamp;

			// Read order must match the SendNext order above: position, rotation, HP, status.
			int sendStatus = (int)stream.ReceiveNext();

			if (!photonView.isMine && sync)
			{
				UnpackStatus(sendStatus);
			}

			syncDataes[0] = sd;
		}
	}

	private void Sync()
	{
		SyncLerp();
	}

	/// <summary>
	/// 線形補間を使ったSyncメソッド
	/// </summary>
	private void SyncLerp()
	{
		SyncData syncData = syncDataes[0];

		// A factor of deltaTime*5 closes a fixed share of the remaining gap each frame, about 8.3%
		// at 60 fps, so motion eases in rather than jumping.
		Vector3 pos = Vector3.Lerp(transform.position, syncData.position, Time.deltaTime * 5);
		Quaternion quat = Quaternion.Slerp(transform.rotation, syncData.rotation, Time.deltaTime * 5);

		transform.position = pos;
		transform.rotation = quat;
	}

	[System.Flags]
	private enum StatusFlags
	{
		Attacking = 1 << 0,
		Died = 1 << 1,
	}

	private int PackStatus()
	{
		int statusbits = 0;
		statusbits = (status.attacking ? (int)StatusFlags.Attacking : 0);
		statusbits |= (status.died ? (int)StatusFlags.Died : 0);
		// Combo stage occupies bits 2-3; for example, attacking with comboStage 3 packs to 1 | 12
		// = 13.
		statusbits |= (status.comboStage) << comboBitFieldStart;
		return statusbits;
	}

	private void UnpackStatus(int statusbits)
	{
		if(status != null)
		{
			status.attacking = (statusbits & (int)StatusFlags.Attacking) != 0;
			status.died = (statusbits & (int)StatusFlags.Died) != 0;
			int combo = ((statusbits >> comboBitFieldStart) & 3);
			status.comboStage = combo;
		}
	}
	
	private class SyncData
	{
		public Vector3 position;
		public Quaternion rotation;
		public int hp;

		public double timestamp;
	}
}
