// Stand-in for Facepunch Steamworks (not the real package; Steam's sign-in and lobby service are not
// rebuilt). The signed-in user comes from STEAM_USER (name) and STEAM_USER_ID (else derived from the
// name); without STEAM_USER, Init throws as it does without Steam. Lobbies are JSON files, one per
// lobby, in STEAM_LOBBY_DIR (default: steam-lobbies under the temp folder), so a second program signed
// in as another user lists and joins them. A user's lobbies go when Shutdown runs or its program ends.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value;
        public static implicit operator ulong(SteamId id) => id.Value;
        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public override string ToString() => Value.ToString();
    }

    public struct Friend
    {
        public SteamId Id;
        public string Name;
    }

    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static string Name { get; private set; }
        public static SteamId SteamId { get; private set; }

        static SteamClient() => AppDomain.CurrentDomain.ProcessExit += (_, _) => Shutdown();

        /// <summary>
        /// The appid and asyncCallbacks arguments are ignored in this stub. Facepunch Steamworks
        /// starts the Steam API for that app id.
        /// </summary>
        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            string name = Environment.GetEnvironmentVariable("STEAM_USER");
            if (string.IsNullOrEmpty(name))
                throw new Exception("Steam is not running (no signed-in user: STEAM_USER is not set)");
            string id = Environment.GetEnvironmentVariable("STEAM_USER_ID");
            ulong hash = name.Aggregate(14695981039346656037UL, (h, ch) => (h ^ ch) * 1099511628211UL);
            Name = name;
            SteamId = string.IsNullOrEmpty(id) ? 76561197960265728UL + hash % 1000000000UL : ulong.Parse(id);
            IsValid = true;
        }

        public static void RunCallbacks()
        {
            if (IsValid)
                SteamMatchmaking.RaiseMemberJoins();
        }

        public static void Shutdown()
        {
            if (!IsValid)
                return;
            foreach (var lobby in SteamMatchmaking.Stored().Where(l => l.OwnerId == SteamId))
                File.Delete(SteamMatchmaking.PathOf(lobby.Id));
            IsValid = false;
        }
    }

    public static class SteamMatchmaking
    {
        public static event Action<Lobby, Friend> OnLobbyMemberJoined;
        static readonly Dictionary<ulong, HashSet<ulong>> seenMembers = new Dictionary<ulong, HashSet<ulong>>();

        internal sealed class Record
        {
            public ulong Id, OwnerId;
            public string OwnerName;
            public int OwnerProcess, MaxMembers;
            public bool Public, Joinable = true;
            public List<Friend> Members = new List<Friend>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR");
                dir = string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "steam-lobbies") : dir;
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static string PathOf(ulong id) => Path.Combine(Folder, id + ".json");

        internal static Record Load(ulong id)
        {
            try { return JsonSerializer.Deserialize<Record>(File.ReadAllText(PathOf(id)), Options); }
            catch (Exception e) when (e is IOException || e is JsonException) { return null; }
        }

        internal static void Save(Record record) => File.WriteAllText(PathOf(record.Id), JsonSerializer.Serialize(record, Options));

        // Lobbies whose owner's program is gone are dropped.
        internal static List<Record> Stored()
        {
            var records = new List<Record>();
            foreach (var file in Directory.GetFiles(Folder, "*.json"))
            {
                var record = Load(ulong.Parse(Path.GetFileNameWithoutExtension(file)));
                if (record == null)
                    continue;
                if (Running(record.OwnerProcess))
                    records.Add(record);
                else
                    File.Delete(file);
            }
            return records;
        }

        static bool Running(int processId)
        {
            try { return !Process.GetProcessById(processId).HasExited; }
            catch (ArgumentException) { return false; }
        }

        internal static bool OwnsOpenLobby(ulong steamId) => Stored().Any(r => r.OwnerId == steamId && r.Joinable);

        internal static void RaiseMemberJoins()
        {
            foreach (var record in Stored().Where(r => r.OwnerId == SteamClient.SteamId))
            {
                if (!seenMembers.TryGetValue(record.Id, out var seen))
                    seenMembers[record.Id] = seen = new HashSet<ulong>();
                foreach (var member in record.Members.Where(m => seen.Add(m.Id)).ToList())
                    if (member.Id != SteamClient.SteamId)
                        OnLobbyMemberJoined?.Invoke(new Lobby(record.Id), member);
            }
        }

        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 100)
        {
            if (!SteamClient.IsValid)
                return Task.FromResult<Lobby?>(null);
            var me = new Friend { Id = SteamClient.SteamId, Name = SteamClient.Name };
            var record = new Record
            {
                Id = (ulong)System.Random.Shared.NextInt64(1, long.MaxValue), OwnerId = me.Id, OwnerName = me.Name,
                OwnerProcess = Environment.ProcessId, MaxMembers = maxMembers, Members = { me },
            };
            Save(record);
            return Task.FromResult<Lobby?>(new Lobby(record.Id));
        }

        public static LobbyQuery LobbyList => new LobbyQuery();
    }
}

namespace Steamworks.Data
{
    public enum RoomEnter { Success = 1, DoesntExist = 2, Full = 4, Error = 5 }

    public struct Lobby
    {
        public SteamId Id { get; }
        internal Lobby(ulong id) => Id = id;

        SteamMatchmaking.Record Record => SteamMatchmaking.Load(Id);

        void Change(Action<SteamMatchmaking.Record> change)
        {
            var record = Record;
            if (record == null)
                return;
            change(record);
            SteamMatchmaking.Save(record);
        }

        public Friend Owner => Record is { } r ? new Friend { Id = r.OwnerId, Name = r.OwnerName } : default;
        public int MemberCount => Record?.Members.Count ?? 0;

        public int MaxMembers
        {
            get => Record?.MaxMembers ?? 0;
            set => Change(r => r.MaxMembers = value);
        }

        public bool SetPublic()
        {
            Change(r => r.Public = true);
            // Always returns true in this stub, even when no lobby file exists. In Facepunch
            // Steamworks the result comes from the Steam call.
            return true;
        }

        public bool SetJoinable(bool joinable)
        {
            Change(r => r.Joinable = joinable);
            return true;
        }

        public bool SetData(string key, string value)
        {
            Change(r => r.Data[key] = value);
            return true;
        }

        public string GetData(string key) => Record is { } r && r.Data.TryGetValue(key, out var v) ? v : "";

        public Task<RoomEnter> Join()
        {
            var record = Record;
            if (record == null)
                return Task.FromResult(RoomEnter.DoesntExist);
            if (!record.Joinable || record.Members.Count >= record.MaxMembers)
                return Task.FromResult(RoomEnter.Full);
            if (record.Members.All(m => m.Id != SteamClient.SteamId))
                record.Members.Add(new Friend { Id = SteamClient.SteamId, Name = SteamClient.Name });
            SteamMatchmaking.Save(record);
            return Task.FromResult(RoomEnter.Success);
        }
    }

    public struct LobbyQuery
    {
        int? maxResults;

        public LobbyQuery WithMaxResults(int max)
        {
            maxResults = max;
            return this;
        }

        public Task<Lobby[]> RequestAsync()
        {
            // Gives an empty array when no public lobby is stored. Facepunch Steamworks returns
            // null when no lobby matches.
            var found = SteamMatchmaking.Stored().Where(r => r.Public).Take(maxResults ?? 50).Select(r => new Lobby(r.Id)).ToArray();
            return Task.FromResult(found);
        }
    }
}
