// Stand-in for the Facepunch transport of Netcode (not the real package): a client connects only to
// a Steam id that owns an open lobby of the Steamworks stand-in.
using Steamworks;
using Unity.Netcode;
using UnityEngine;

namespace Netcode.Transports.Facepunch
{
    public class FacepunchTransport : NetworkTransport
    {
        public ulong targetSteamId;

        internal override bool StartServer() => SteamClient.IsValid;

        internal override bool StartClient()
        {
            bool open = SteamClient.IsValid && SteamMatchmaking.OwnsOpenLobby(targetSteamId);
            if (!open)
                Debug.Log("[FacepunchTransport] No open lobby is owned by Steam id " + targetSteamId);
            return open;
        }

        public override ulong GetCurrentRtt(ulong clientId) => 0;
    }
}
