// Stand-in for Photon PUN 1.x's PhotonView (with PunRPC, PhotonTargets, ViewSynchronization, PhotonMessageInfo): an RPC runs the [PunRPC] methods of the view's components for the targets in this process.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute {
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }

public class PhotonMessageInfo {
	public PhotonPlayer sender;
	public PhotonView photonView;

	public PhotonMessageInfo (PhotonPlayer player, PhotonView view) {
		sender = player;
		photonView = view;
	}
}

public class PhotonView : MonoBehaviour {
	public int viewID;
	public int ownerId;
	public int instantiationId = -1;
	public object[] instantiationData;
	public ViewSynchronization synchronization;
	public List<Component> ObservedComponents;

	// Mine when this player owns it, or when its owner is not in the room and this player is the master client.
	public bool isMine {
		get { return ownerId == PhotonNetwork.player.ID || PhotonNetwork.isMasterClient; }
	}

	public void RPC (string methodName, PhotonTargets target, params object[] parameters) {
		if (!InRoom(methodName)) return;
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
		Execute(methodName, parameters);
	}

	public void RPC (string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		if (!InRoom(methodName)) return;
		if (targetPlayer == null) {
			Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
			return;
		}
		if (targetPlayer.isLocal) Execute(methodName, parameters);
	}

	bool InRoom (string methodName) {
		if (PhotonNetwork.room != null) return true;
		Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
		return false;
	}

	// Runs every method of that name marked [PunRPC] on this GameObject's scripts whose parameters take the arguments
	// (plus a PhotonMessageInfo when the last parameter is one); the sender is the local player.
	void Execute (string methodName, object[] parameters) {
		if (parameters == null) parameters = new object[0];
		int receivers = 0;
		foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) {
			for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType) {
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true)) continue;
					object[] args = Arguments(method.GetParameters(), parameters);
					if (args == null) continue;
					receivers++;
					try {
						method.Invoke(script, args);
					} catch (TargetInvocationException e) {
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
				}
			}
		}
		if (receivers == 0) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @RPC(JS) property! Args: " + parameters.Length);
	}

	object[] Arguments (ParameterInfo[] types, object[] parameters) {
		int count = types.Length;
		bool withInfo = count > 0 && types[count - 1].ParameterType == typeof(PhotonMessageInfo);
		if (withInfo) count--;
		if (count != parameters.Length) return null;
		for (int i = 0; i < count; i++) {
			object value = parameters[i];
			Type type = types[i].ParameterType;
			if (value == null ? type.IsValueType : !type.IsInstanceOfType(value)) return null;
		}
		object[] args = new object[types.Length];
		Array.Copy(parameters, args, count);
		if (withInfo) args[count] = new PhotonMessageInfo(PhotonNetwork.player, this);
		return args;
	}
}
