// Stand-in for the raid socket server: registers each member in its room (g), acks promised packets and relays packets to the members named in t.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public static class RaidRelay
{
    // PACKET_TYPE / PACKET_TYPE_DETAIL values of the client (src/PACKET.cs).
    const int REGISTER = 1, ACK = 2, GROUP_BROAD_CAST = 20, HEARTBEAT = 1000;
    const int MEMBER_LOGIN_STATUS = 100003, SERVER_INIT = 100004;

    sealed class Member
    {
        public long Id, LoginTime;
        public int Room;
        public WebSocket Socket;
        public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
    }

    static readonly object gate = new object();
    static readonly Dictionary<int, List<Member>> rooms = new Dictionary<int, List<Member>>();
    static int serverSeq;

    public static async Task Accept(HttpListenerContext ctx)
    {
        WebSocket ws;
        try { ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket; }
        catch (Exception e) { Console.WriteLine("WS accept failed: " + e.Message); return; }
        Member me = null;
        try
        {
            string text;
            while ((text = await Receive(ws)) != null)
            {
                JsonObject p = JsonNode.Parse(text) as JsonObject;
                if (p == null) continue;
                int type = Int(p, "c");
                if (me == null)
                {
                    if (type != REGISTER) continue;
                    me = new Member { Id = long.Parse(Str(p, "f")), LoginTime = long.Parse(Str(p, "ut")), Room = Int(p, "g"), Socket = ws };
                    await Register(me);
                }
                else if (type == HEARTBEAT) await Send(me, new JsonObject { ["c"] = HEARTBEAT }.ToJsonString());
                else if (type != ACK) await Relay(me, p, text);
            }
        }
        catch (Exception e) { Console.WriteLine("WS " + (me != null ? me.Id.ToString() : "?") + ": " + e.Message); }
        if (me != null) await Leave(me);
        try { if (ws.State == WebSocketState.CloseReceived) await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None); }
        catch (Exception) { }
        ws.Dispose();
    }

    // The new member gets SERVER_INIT; the others get its login, and each of them answers it with its own login.
    static async Task Register(Member me)
    {
        List<Member> others;
        lock (gate)
        {
            if (!rooms.TryGetValue(me.Room, out List<Member> room)) rooms[me.Room] = room = new List<Member>();
            Member old = room.FirstOrDefault(m => m.Id == me.Id);
            if (old != null) { room.Remove(old); old.Socket.Abort(); }
            others = room.ToList();
            room.Add(me);
        }
        Console.WriteLine("WS register room " + me.Room + " member " + me.Id + " (" + others.Count + " others)");
        await Send(me, new JsonObject { ["c"] = REGISTER, ["d"] = SERVER_INIT, ["g"] = me.Room }.ToJsonString());
        string login = LoginStatus(me, true);
        foreach (Member m in others) await Send(m, login);
    }

    static async Task Leave(Member me)
    {
        List<Member> others;
        lock (gate)
        {
            if (!rooms.TryGetValue(me.Room, out List<Member> room) || !room.Remove(me)) return;
            if (room.Count == 0) rooms.Remove(me.Room);
            others = room.ToList();
        }
        Console.WriteLine("WS leave room " + me.Room + " member " + me.Id);
        string logout = LoginStatus(me, false);
        foreach (Member m in others) await Send(m, logout);
    }

    static string LoginStatus(Member who, bool login)
    {
        var p = new JsonObject { ["c"] = GROUP_BROAD_CAST, ["d"] = MEMBER_LOGIN_STATUS, ["g"] = who.Room, ["f"] = who.Id.ToString(), ["ls"] = login ? 1 : 0, ["s"] = Interlocked.Increment(ref serverSeq) };
        if (login) p["ut"] = who.LoginTime.ToString();
        return p.ToJsonString();
    }

    // To the members named in t (all others when t is empty); a promised packet is acked once every named member got it.
    static async Task Relay(Member from, JsonObject p, string text)
    {
        long[] to = Str(p, "t").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
        List<Member> targets;
        lock (gate)
        {
            rooms.TryGetValue(from.Room, out List<Member> room);
            targets = (room ?? new List<Member>()).Where(m => m != from && (to.Length == 0 || to.Contains(m.Id))).ToList();
        }
        Console.WriteLine("WS room " + from.Room + ": " + from.Id + " -> " + string.Join(",", targets.Select(m => m.Id)) + " c" + Int(p, "c") + " d" + Int(p, "d") + " s" + Int(p, "s"));
        bool delivered = to.Length == 0 || targets.Count == to.Length;
        foreach (Member m in targets) delivered &= await Send(m, text);
        if (Int(p, "p") == 1 && delivered) await Send(from, new JsonObject { ["c"] = ACK, ["ack"] = Int(p, "s") }.ToJsonString());
    }

    static async Task<bool> Send(Member m, string text)
    {
        await m.SendLock.WaitAsync();
        try
        {
            await m.Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None);
            return true;
        }
        catch (Exception) { return false; }
        finally { m.SendLock.Release(); }
    }

    static async Task<string> Receive(WebSocket ws)
    {
        var buffer = new byte[8192];
        var message = new List<byte>();
        while (true)
        {
            WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
            if (r.MessageType == WebSocketMessageType.Close) return null;
            message.AddRange(buffer.Take(r.Count));
            if (r.EndOfMessage) return Encoding.UTF8.GetString(message.ToArray());
        }
    }

    static int Int(JsonObject p, string key) => p[key] is JsonValue v && v.TryGetValue(out int i) ? i : int.TryParse(p[key]?.ToString(), out int j) ? j : 0;
    static string Str(JsonObject p, string key) => p[key]?.ToString() ?? "";
}
