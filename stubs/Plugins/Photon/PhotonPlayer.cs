// Stand-in for Photon PUN 1.x's PhotonPlayer: the player of this process, the only one in the rooms of the in-process server.
using ExitGames.Client.Photon;

public class PhotonPlayer {
	public readonly bool isLocal;
	public int ID { get; internal set; }
	public string NickName;
	public Hashtable customProperties = new Hashtable();

	public PhotonPlayer (bool isLocal, int actorID, string name) {
		this.isLocal = isLocal;
		ID = actorID;
		NickName = name;
	}

	public string name {
		get { return NickName; }
		set { NickName = value; }
	}

	public bool isMasterClient {
		get { return PhotonNetwork.masterClient == this; }
	}

	public void SetCustomProperties (Hashtable propertiesToSet) {
		if (propertiesToSet == null) return;
		customProperties.Merge(propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, propertiesToSet);
	}
}
