// Stand-in for Photon PUN 2's PhotonView, MonoBehaviourPun and MonoBehaviourPunCallbacks: plain, in-process; not Photon's code.
// A PhotonView registers itself under its ViewID (PhotonView.Find); RPC calls the [PunRPC] method here (one process).
// MonoBehaviourPunCallbacks receive the room callbacks while active and enabled (see PhotonNetwork.cs for the host API).
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        private static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
        private int _viewId;

        /// <summary>Setting it registers the view for Find (0 = no ID).</summary>
        public int ViewID
        {
            get => _viewId;
            set
            {
                Unregister();
                _viewId = value;
                if (value != 0)
                {
                    s_views[value] = this;
                }
            }
        }

        /// <summary>The player who instantiated it through PhotonNetwork; null for a scene object (the master client's).</summary>
        public Player Owner { get; set; }

        public object[] InstantiationData { get; set; }

        public bool IsMine => !PhotonNetwork.InRoom || (Owner != null ? Owner.IsLocal : PhotonNetwork.IsMasterClient);

        public static PhotonView Find(int viewID) => s_views.TryGetValue(viewID, out PhotonView view) && view != null ? view : null;

        /// <summary>Calls the [PunRPC] method <paramref name="methodName"/> on this object's MonoBehaviours where
        /// <paramref name="target"/> includes this client (All, MasterClient when master; not Others).</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            PhotonNetwork.ExecuteRpc(this, methodName, target, PhotonNetwork.LocalPlayer, parameters);

        internal override void OnCloned(Component source)
        {
            // A plain Object.Instantiate copy is not a networked object: no ID, no owner.
            _viewId = 0;
            Owner = null;
            InstantiationData = null;
        }

        internal override void OnDestroyedInternal() => Unregister();

        private void Unregister()
        {
            if (_viewId != 0 && s_views.TryGetValue(_viewId, out PhotonView registered) && ReferenceEquals(registered, this))
            {
                s_views.Remove(_viewId);
            }
        }

        public override string ToString() => $"View {_viewId} on {name}";
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView _photonView;

        public PhotonView photonView
        {
            get
            {
                if (_photonView == null)
                {
                    _photonView = GetComponent<PhotonView>();
                }
                return _photonView;
            }
        }
    }

    /// <summary>Receives the room callbacks while active and enabled (registered in OnEnable, removed in OnDisable).</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);

        // protected, as the project's modified PUN declares it (PlayerController overrides it as protected).
        protected virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        // The core's hooks keep the registration right even when an override skips base.OnEnable/OnDisable.
        internal override void OnBecameActiveAndEnabled() => PhotonNetwork.AddCallbackTarget(this);

        internal override void OnBecameInactiveOrDisabled() => PhotonNetwork.RemoveCallbackTarget(this);

        internal override void OnDestroyedInternal() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        public virtual void OnMasterClientSwitched(Player newMasterClient)
        {
        }
    }
}
