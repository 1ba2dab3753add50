// Stands in for Photon PUN's PhotonStream, the values an observed component writes or reads in OnPhotonSerializeView.
using System.Collections.Generic;

public class PhotonStream
{
	private readonly bool write;
	private readonly List<object> data;
	private int readIndex;

	public bool isWriting
	{
		get { return this.write; }
	}

	public void SendNext(object obj)
	{
		if (this.write)
		{
			this.data.Add(obj);
		}
	}

	public object ReceiveNext()
	{
		if (this.write || this.readIndex >= this.data.Count)
		{
			return null;
		}
		return this.data[this.readIndex++];
	}
}
