using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;

/// <summary>
/// WebSocket 基底クラス (MonoBehaviour). Packets are sent in order on one socket; promised packets are
/// resent until the server acks them. Received packets are handed to ReceivedMessage on the frame loop.
/// </summary>
public class QuizWebSocketBase : MonoBehaviour
{
	private static readonly float RESEND_INTERVAL		= 2f;	//!< 再送間隔(秒)
	private static readonly float HEARTBEAT_INTERVAL	= 3f;	//!< Heartbeat送信間隔(秒)
	private static readonly float HEARTBEAT_TIMEOUT		= 15f;	//!< 無応答で切断とみなす時間(秒)

	private class ResendPacket
	{
		public int			seqNo;
		public string		json;
		public List<long>	toID;
		public float		time;
	}

	protected long				m_fromId;
	private int					m_seqNo;
	private List<ResendPacket>	m_resendQueue	= new List<ResendPacket>();

	/// <summary>
	/// One connection: its socket, the packets waiting to go out and the ones received, filled by its own tasks.
	/// </summary>
	private class Link
	{
		public ClientWebSocket			socket	= new ClientWebSocket();
		public CancellationTokenSource	cancel	= new CancellationTokenSource();
		public Channel<string>			outbox	= Channel.CreateUnbounded<string>();
		public ConcurrentQueue<string>	inbox	= new ConcurrentQueue<string>();
		public volatile bool			closing;
		public volatile string			error;
	}

	private Link					m_link;
	private bool					m_registered;
	private float					m_lastReceive;
	private float					m_lastHeartbeat;
	private static System.Diagnostics.Stopwatch	s_clock	= System.Diagnostics.Stopwatch.StartNew();

	public event Action<object, object> HeartbeatDisconnected;

	public bool IsHeartbeatDisconnected { get; private set; }

	public long GetMyID()
	{
		return m_fromId;
	}

	public void SetMyID( long id )
	{
		m_fromId	= id;
	}

	public bool IsConnect()
	{
		return m_link != null && m_registered && m_link.error == null && !IsHeartbeatDisconnected;
	}

	public virtual void Connect( string url )
	{
	}

	/// <summary>
	/// Opens the socket and sends the register packet first; the server's SERVER_INIT reply completes the connection.
	/// </summary>
	protected void NativeConnect( string url, string registerJson )
	{
		CloseSocket();
		Link link		= new Link();
		m_link			= link;
		m_registered	= false;
		m_lastReceive	= Now();
		m_lastHeartbeat	= Now();
		Debug.Log( "WebSocket connect : " + url );
		System.Threading.Tasks.Task.Run( async () =>
		{
			try
			{
				await link.socket.ConnectAsync( new Uri( url ), link.cancel.Token );
				await SendText( link, registerJson );
				System.Threading.Tasks.Task sender = System.Threading.Tasks.Task.Run( async () =>
				{
					string json;
					while( await link.outbox.Reader.WaitToReadAsync( link.cancel.Token ) )
					{
						while( link.outbox.Reader.TryRead( out json ) )
						{
							await SendText( link, json );
						}
					}
					// Close() completed the outbox: the server is told, then answers the close
					await link.socket.CloseOutputAsync( WebSocketCloseStatus.NormalClosure, string.Empty, link.cancel.Token );
				} );
				byte[] buffer					= new byte[8192];
				System.IO.MemoryStream message	= new System.IO.MemoryStream();
				while( true )
				{
					WebSocketReceiveResult result	= await link.socket.ReceiveAsync( new ArraySegment<byte>( buffer ), link.cancel.Token );
					if( result.MessageType == WebSocketMessageType.Close )
					{
						break;
					}
					message.Write( buffer, 0, result.Count );
					if( result.EndOfMessage )
					{
						link.inbox.Enqueue( Encoding.UTF8.GetString( message.ToArray() ) );
						message.SetLength( 0 );
					}
				}
				if( !link.closing )
				{
					link.error	= "closed by server";
				}
				await sender;
			}
			catch( Exception e )
			{
				if( !link.closing )
				{
					link.error	= e.Message;
				}
			}
			link.socket.Dispose();
		} );
	}

	/// <summary>
	/// Gives the packet the next sequence number and sends it. A promised packet stays queued and is resent until acked.
	/// </summary>
	public int Send<T>( T model, bool promise ) where T : WebSocketBase
	{
		model.SeqNo		= ++m_seqNo;
		model.Promise	= promise ? 1 : 0;
		string json		= model.Serialize( null );
		if( m_link == null )
		{
			Debug.LogWarning( "WebSocket not connected. drop packet : " + json );
			return model.SeqNo;
		}
		m_link.outbox.Writer.TryWrite( json );
		if( promise )
		{
			ResendPacket packet	= new ResendPacket();
			packet.seqNo		= model.SeqNo;
			packet.json			= json;
			packet.toID			= new List<long>( model.ToID );
			packet.time			= Now();
			m_resendQueue.Add( packet );
		}
		return model.SeqNo;
	}

	/// <summary>
	/// True once the packet of this sequence number needs no more sending (acked, dropped, or never promised).
	/// </summary>
	public bool IsCompleteSend( int seqNo )
	{
		return !m_resendQueue.Exists( p => p.seqNo == seqNo );
	}

	public void RemoveResendQueueFromMemberID( long memberID )
	{
		m_resendQueue.RemoveAll( p => p.toID.Contains( memberID ) );
	}

	public virtual void Close()
	{
		CloseSocket();
	}

	protected virtual void ReceivedMessage( PACKET_TYPE packetType, int id, JSONObject jsonObj )
	{
	}

	void Update()
	{
		Link link	= m_link;
		string text;
		while( link != null && m_link == link && link.inbox.TryDequeue( out text ) )
		{
			m_lastReceive			= Now();
			JSONObject json			= new JSONObject( text );
			PACKET_TYPE packetType	= ( PACKET_TYPE )json.GetInt( WebSocketBase.PKT_K_PACKET_TYPE, 0 );
			if( packetType == PACKET_TYPE.ACK )
			{
				int ackNo	= json.GetInt( WebSocketBase.PKT_K_ACK_ID, 0 );
				m_resendQueue.RemoveAll( p => p.seqNo == ackNo );
			}
			else if( json.GetInt( WebSocketBase.PKT_K_PACKET_TYPE_DETAIL, 0 ) == ( int )PACKET_TYPE_DETAIL.SERVER_INIT )
			{
				m_registered	= true;
			}
			ReceivedMessage( packetType, json.GetInt( WebSocketBase.PKT_K_SEQUENCE_NO, -1 ), json );
		}
		if( link == null || m_link != link )
		{
			return;
		}
		float now	= Now();
		if( link.error != null || now - m_lastReceive > HEARTBEAT_TIMEOUT )
		{
			Debug.LogWarning( "WebSocket heartbeat disconnected : " + ( link.error ?? "no answer" ) );
			IsHeartbeatDisconnected	= true;
			CloseSocket();
			if( HeartbeatDisconnected != null )
			{
				HeartbeatDisconnected( this, null );
			}
			return;
		}
		foreach( ResendPacket packet in m_resendQueue )
		{
			if( now - packet.time >= RESEND_INTERVAL )
			{
				packet.time	= now;
				link.outbox.Writer.TryWrite( packet.json );
			}
		}
		if( m_registered && now - m_lastHeartbeat >= HEARTBEAT_INTERVAL )
		{
			m_lastHeartbeat			= now;
			JSONObject heartbeat	= new JSONObject( JSONObject.Type.OBJECT );
			heartbeat.AddField( WebSocketBase.PKT_K_FROM_USER, m_fromId.ToString() );
			heartbeat.AddField( WebSocketBase.PKT_K_PACKET_TYPE, ( int )PACKET_TYPE.HEARTBEAT );
			link.outbox.Writer.TryWrite( heartbeat.ToString() );
		}
	}

	void OnDestroy()
	{
		CloseSocket();
	}

	/// <summary>
	/// The sender sends what is queued and closes the socket; whatever still hangs after 5 seconds is cancelled.
	/// </summary>
	private void CloseSocket()
	{
		if( m_link == null )
		{
			return;
		}
		m_link.closing	= true;
		m_link.outbox.Writer.TryComplete();
		m_link.cancel.CancelAfter( 5000 );
		m_link			= null;
		m_registered	= false;
		m_resendQueue.Clear();
	}

	private static System.Threading.Tasks.Task SendText( Link link, string json )
	{
		return link.socket.SendAsync( new ArraySegment<byte>( Encoding.UTF8.GetBytes( json ) ), WebSocketMessageType.Text, true, link.cancel.Token );
	}

	private static float Now()
	{
		return ( float )s_clock.Elapsed.TotalSeconds;
	}
}
