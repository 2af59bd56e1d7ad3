// One connection of the Lorda Rio SDK stand-in to the server stand-in: synchronous requests {id, op, args} -> {id, result},
// and a reader thread that hands the server's pushed events {event, ...} to the owner.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace com.solmevio.lordariobingo
{
	public class Connection
	{
		private readonly TcpClient m_Tcp;
		private readonly StreamReader m_Reader;
		private readonly StreamWriter m_Writer;
		private readonly Action<JsonObject> m_pOnEvent;
		private readonly Dictionary<int, JsonObject> m_vAnswers = new Dictionary<int, JsonObject>();
		private int m_iNextId;
		private bool m_bClosed;

		public string Address { get; private set; }

		public bool Closed
		{
			get { return m_bClosed; }
		}

		// sAddress is "host:port"; pOnEvent runs on the reader thread.
		public Connection(string sAddress, Action<JsonObject> pOnEvent)
		{
			int iColon = sAddress.LastIndexOf(':');
			m_Tcp = new TcpClient(sAddress.Substring(0, iColon), int.Parse(sAddress.Substring(iColon + 1)));
			m_Reader = new StreamReader(m_Tcp.GetStream());
			m_Writer = new StreamWriter(m_Tcp.GetStream()) { AutoFlush = true };
			m_pOnEvent = pOnEvent;
			Address = sAddress;
			new Thread(ReadLoop) { IsBackground = true, Name = "LordaRio reader" }.Start();
		}

		// Sends a request and waits for its answer (an object; it holds "error" when the server refused).
		public JsonObject Call(string sOp, JsonObject jArgs = null)
		{
			int iId = Interlocked.Increment(ref m_iNextId);
			lock (m_Writer)
			{
				m_Writer.WriteLine(new JsonObject { ["id"] = iId, ["op"] = sOp, ["args"] = jArgs ?? new JsonObject() }.ToJsonString());
			}
			lock (m_vAnswers)
			{
				while (!m_vAnswers.ContainsKey(iId))
				{
					if (m_bClosed)
					{
						throw new IOException("connection to the Lorda Rio server lost");
					}
					Monitor.Wait(m_vAnswers);
				}
				JsonObject jResult = m_vAnswers[iId];
				m_vAnswers.Remove(iId);
				return jResult;
			}
		}

		public void Close()
		{
			m_Tcp.Close();
		}

		private void ReadLoop()
		{
			try
			{
				string sLine;
				while ((sLine = m_Reader.ReadLine()) != null)
				{
					JsonObject jMessage = JsonNode.Parse(sLine).AsObject();
					if (jMessage["event"] != null)
					{
						m_pOnEvent(jMessage);
						continue;
					}
					lock (m_vAnswers)
					{
						m_vAnswers[(int)jMessage["id"]] = jMessage["result"].AsObject();
						Monitor.PulseAll(m_vAnswers);
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				// connection closed
			}
			lock (m_vAnswers)
			{
				m_bClosed = true;
				Monitor.PulseAll(m_vAnswers);
			}
		}
	}
}
