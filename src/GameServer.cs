/*
 * Maintains a TLS socket connection to a game server and turns its newline-framed, optionally
 * zlib-compressed messages into Unity callbacks and events. A nested worker resolves the host,
 * connects, completes the TLS handshake and sends the client spec. It then reads frames on I/O
 * callback threads and stores decoded replies and server pushes in a results table guarded by a
 * lock. Replies and connection events reach game code through two queues that the MonoBehaviour
 * drains in Update on the main thread. There a coroutine per id polls the results table and either
 * runs the stored callback or dispatches an 'update' event. init must run before any API call;
 * timers fail unanswered requests, send pings when idle and abort stalled connects.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// One instance sits on a GameObject made in the static constructor; the static members forward to
/// the current Worker held in headWorker.
/// </summary>
public class GameServer : MonoBehaviour {

	/// <summary>
	/// Reply callback signature; the table is the decoded JSON reply, null when the server sent an
	/// empty value, or an error table built on timeout or shutdown.
	/// </summary>
	public delegate void MyDelegateMethod(Hashtable data);

	/// <summary>
	/// Ids to wait for, enqueued from worker threads under a lock and drained by Update, which
	/// starts one waitForID coroutine per id.
	/// </summary>
	private Queue coroutines = new Queue();
	/// <summary>
	/// Named events raised off the main thread, dispatched by Update in the order they were queued.
	/// </summary>
	private Queue eventsToWake = new Queue();
	/// <summary>
	/// Null until init runs, so CallApi and Login need init first; init replaces it and application
	/// quit clears it.
	/// </summary>
	private static Worker headWorker = null;
	private static GameObject go;

	private static readonly string NEWLINE = "\n";
	/// <summary>
	/// Must equal the byte length of NEWLINE_BYTES, since it is used both to skip past a located
	/// newline and to size outgoing buffers.
	/// </summary>
	private static readonly int NEWLINE_LENGTH = 1;
	private static readonly byte[] NEWLINE_BYTES = System.Text.Encoding.UTF8.GetBytes("\n");

	/// <summary>
	/// When true, OnAuthenticateAsClient passes the stream on without calling
	/// EndAuthenticateAsClient, so handshake errors are not raised there.
	/// </summary>
	public static bool skipEndAuthenticateAsClient = false;

	// set negative value to disable the timeout
	private static readonly long CONNECT_TIMEOUT = 20*10*1000*1000; // 20s (10^7 == 1s)
	/// <summary>
	/// Same unit, 20 s per request; a negative value disables request timers and the filtering of
	/// late replies.
	/// </summary>
	private static readonly long API_TIMEOUT = 20*10*1000*1000;
	/// <summary>
	/// 1,600,000,000 ticks is 160 s without any send before a ping goes out; a negative value
	/// disables pinging.
	/// </summary>
	private static readonly long PING_INTERVAL = 1600*1000*1000;

	private static readonly string CLIENT_SPEC = "deflate";
	/// <summary>
	/// Requests whose method-plus-JSON text reaches this many characters (not bytes) are
	/// zlib-compressed; a negative value disables compression.
	/// </summary>
	private static readonly int DEFLATE_THRESHOLD = 300;

	/// <summary>
	/// Read from Config once at type initialization; init uses the current values, so changing them
	/// before init targets another endpoint.
	/// </summary>
	public static string host = Config.sockHost;
	public static int port = Config.sockPort;

	public static GameServer instance;

	/// <summary>
	/// Owns one TLS connection with its receive buffer, counters, pending callbacks and timers. Its
	/// methods run on pool and I/O callback threads, except waitForID, which runs as a main-thread
	/// coroutine.
	/// </summary>
	private class Worker {
		/// <summary>
		/// Replies keyed by request id or by 'u' plus update id; every access locks this
		/// dictionary, and the same lock guards sendTimers.
		/// </summary>
		public Dictionary<string,Hashtable> results = new Dictionary<string,Hashtable>();
		/// <summary>
		/// A key present here means that request still awaits its reply.
		/// </summary>
		public Dictionary<string,Timer> sendTimers = new Dictionary<string,Timer>();
		public static float timeout = 5f;
		/// <summary>
		/// Last update id dispatched per update 'method', used to drop older pushes.
		/// </summary>
		private Dictionary<string,int> lastUpdateIds = new Dictionary<string,int>();

		/// <summary>
		/// Registers the waiter for the next server push: after connect updateId is 1, the first
		/// push is stored as u1 and a waiter for u2 is queued.
		/// </summary>
		private void waitForNextUpdate() {
			updateId++;
			GameServer.addCoroutine("u"+updateId);
		}

		private byte[] recvBuffer = new byte[2048];
		/// <summary>
		/// Bytes received but not yet consumed as a whole frame; partial frames carry over to the
		/// next read.
		/// </summary>
		private byte[] tmpBytes = new byte[0];

		/// <summary>
		/// Set only once TLS is established and nulled by Shutdown; send, ping and the timers read
		/// it as the connected flag.
		/// </summary>
		private SslStream sslStream;

		private string status;
		/// <summary>
		/// Lets the connect timeout skip reporting a failure that was already reported.
		/// </summary>
		private bool hadConnectionError;
		private string host;
		private int port;
		private Thread thread;

		/// <summary>
		/// Construction starts connecting at once: ThreadProc, DNS, StartConnecting, OnConnected,
		/// OnAuthenticateAsClient, then OnClientConnectionAvailable.
		/// </summary>
		public Worker(string host, int port) {
			this.host = host;
			this.port = port;
			ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc));
		}

		/// <summary>
		/// Prepare for SSL/TLS connection negotiations
		/// </summary>
		/// <param name="callback">Invoked whenever a secure connection is available or an exception has been thrown</param>
		public void setupTLS(SecureConnectionResultsCallback callback, RemoteCertificateValidationCallback certValidationCallback) {
			setupTLS(callback, certValidationCallback, SslProtocols.None);
		}

		/// <summary>
		/// Prepare for SSL/TLS connection negotiations
		/// </summary>
		/// <param name="callback">Invoked whenever a secure connection is available or an exception has been thrown</param>
		/// <param name="sslProtocols">The SSL/TLS protocol to use for the next negotiation</param>
		public void setupTLS(SecureConnectionResultsCallback callback, RemoteCertificateValidationCallback certValidationCallback, SslProtocols sslProtocols) {
			// Must run before StartConnecting because it creates the AsyncCallback delegates
			// OnConnected relies on; resetting disposed lets Shutdown release resources again.
			if (callback == null)
				throw new ArgumentNullException("callback is null");

			onConnected				= new AsyncCallback(OnConnected);
			onAuthenticateAsClient	= new AsyncCallback(OnAuthenticateAsClient);

			this.certValidationCallback = certValidationCallback;

			// Callback to invoke when the client has connected
			connectionCallback		= callback;

			// Protocol to use
			protocols				= sslProtocols;

			// Allow objects to be reusable
			disposed				= 0;
		}

		/// <summary>
		/// Runs the same teardown if the worker is dropped without Shutdown; Shutdown suppresses
		/// this once it has released resources.
		/// </summary>
		~Worker() {
			Shutdown();
		}

		/// <summary>
		/// Reads until Read returns 0 and returns everything in one array, blocking as long as the
		/// stream stays open.
		/// </summary>
		public static byte[] ReadFullStream(Stream stream) {
			byte[] buffer = new byte[4096];
			int bytesRead;
			byte[] fullContent;
			using (MemoryStream ms = new MemoryStream()) {
				while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0) {
					ms.Write(buffer, 0, bytesRead);
				}
				fullContent = ms.ToArray();
			}
			return fullContent;
		}

		/// <summary>
		/// Completes one read, appends the bytes, peels off every whole frame in the buffer, then
		/// starts the next read. A zero-byte read or any exception shuts down and raises
		/// 'disconnect' with the count of undelivered callbacks.
		/// </summary>
		public void ReadCallback(IAsyncResult ar) {
			// Local copy because Shutdown on another thread can null sslStream during this
			// callback.
			SslStream local_stm = sslStream;
			if (local_stm == null) return;
			int read = -1;
			try {
				read = local_stm.EndRead(ar);
				if(read == 0) {
					Debug.Log("[GameServer] disconnected with " + callbacks.Count + " active requests");
					Shutdown();
					GameServer.wakeEvent("disconnect", callbacks.Count);
					return;
				}
				// Append by copying, e.g. 10 pending bytes plus a 2048-byte read give a new
				// 2058-byte buffer.
				int oldLength = tmpBytes.Length;
				int newLength = oldLength + read;
				byte[] newTmpBytes = new byte[newLength];
				System.Buffer.BlockCopy(tmpBytes, 0, newTmpBytes, 0, oldLength);
				System.Buffer.BlockCopy(recvBuffer, 0, newTmpBytes, oldLength, read);
				tmpBytes = newTmpBytes;

				bool stop = true;
				string tmpStr;
				// The loop runs while stop is true; it turns false when only a partial frame is
				// left, which waits for the next read.
				while(stop && tmpBytes.Length > 0) {
					// The whole buffer is decoded only to test the text prefix; compressed
					// payloads are cut from tmpBytes by byte offsets, not from this string.
					tmpStr = System.Text.Encoding.UTF8.GetString(tmpBytes, 0, tmpBytes.Length);
					// A frame starts with 'u' (server push) or a decimal request id, then ':';
					// Singleline lets the rest span newlines and binary bytes.
					Regex reg1 = new Regex(@"^(u|[0-9]+):(.*)$", RegexOptions.Singleline);
					Match m = reg1.Match(tmpStr);
					if (m.Success) {
						String captureIdStr = m.Groups[1].Value;
						String valueStr = m.Groups[2].Value;
						// A value starting with 'z<digits>:' is a zlib frame of exactly that many
						// bytes with no newline after it.
						Regex zreg = new Regex(@"^z([0-9]+):");
						Match zm = zreg.Match(valueStr);
						int bytesToSkip = 0;
						if (zm.Success) {
							long start = DateTime.Now.Ticks;
							String readSizeStr = zm.Groups[1].Value;
							int readSize = -1;
							try {
								readSize = System.Convert.ToInt32(readSizeStr);
							} catch(FormatException e) {
								Debug.LogError(e);
							} catch(OverflowException e) {
								Debug.LogError(e);
							}
							if(readSize >= 0) {
								// The 3 covers the ':' after the id, the 'z' and the ':' after the
								// size. Id and size are ASCII, so their char counts equal byte
								// counts. E.g. '12:z40:' is a 7-byte header; the payload starts at
								// 7 and the frame ends at 47.
								int availableSize = tmpBytes.Length - captureIdStr.Length - readSizeStr.Length - 3;
								int readStartIndex = captureIdStr.Length + readSizeStr.Length + 3;
								if(availableSize >= readSize) {
									bytesToSkip = captureIdStr.Length + readSizeStr.Length + 3 + readSize;
									byte[] compressed = new byte[readSize];
									System.Buffer.BlockCopy(tmpBytes, readStartIndex, compressed, 0, readSize);
									byte[] tmpBytes2 = Ionic.Zlib.ZlibStream.UncompressBuffer(compressed);
									valueStr = System.Text.Encoding.UTF8.GetString(tmpBytes2, 0, tmpBytes2.Length);
									Debug.Log("[decompress] " + readSize + " -> " + tmpBytes2.Length + " (" + ((DateTime.Now.Ticks - start) / 10000) + " ms)");
									compressed = null;
									tmpBytes2 = null;
								} else {
									// Payload not fully received yet; null ends the loop and keeps
									// the bytes.
									valueStr = null;
								}
							} else {
								Debug.LogError("Unable to parse the size of deflated data");
								valueStr = null;
							}
							readSizeStr = null;
						} else {
							// A plain frame ends at the first newline; the value lies between
							// 'id:' and it. E.g. 7:{"a":1} plus newline gives valueStart 2,
							// newline at 9, and 10 bytes consumed.
							int[] newlineIndeces = Extensions.ByteArrayRocks.Locate(tmpBytes, NEWLINE_BYTES);
							if(newlineIndeces.Length > 0) {
								int valueStart = captureIdStr.Length + 1;
								valueStr = System.Text.Encoding.UTF8.GetString(tmpBytes, valueStart, newlineIndeces[0] - valueStart);
								bytesToSkip = newlineIndeces[0] + NEWLINE_LENGTH;
							} else {
								valueStr = null;
							}
							newlineIndeces = null;
						}
						if(valueStr != null) {
							Hashtable data = null;
							// An empty value yields null data, which still counts as a reply.
							if(valueStr.Length > 0) {
								data = (Hashtable) JSON.JsonDecode(valueStr);
							}
							string captureId = m.Groups[1].Value;
							// A push is stored under the current update waiter's key, and then the
							// next waiter is registered.
							if(captureId == "u") {
								Debug.Log("[receive] " + captureIdStr + ":" + valueStr);
								lock (results) results.Add("u"+updateId, data);
								waitForNextUpdate();
							} else if(API_TIMEOUT >= 0) {
								// A reply is kept only while its timer is pending; after a timeout
								// the timer removed the key and stored an error, so a late reply
								// is dropped.
								lock (results) if(sendTimers.ContainsKey(captureId)) {
									Timer timer = sendTimers[captureId];
									sendTimers.Remove(captureId);
									Debug.Log("[receive] " + captureIdStr + ":" + valueStr);
									timer.Dispose();
									timer = null;
									results.Add(captureId, data);
								}
							} else {
								Debug.Log("[receive] " + captureIdStr + ":" + valueStr);
								lock (results) results.Add(captureId, data);
							}
							// The remainder after the consumed frame, possibly empty, becomes the
							// new buffer.
							int leftSize = tmpBytes.Length - bytesToSkip;
							byte[] leftBytes = new byte[leftSize];
							if(leftSize > 0) {
								System.Buffer.BlockCopy(tmpBytes, bytesToSkip, leftBytes, 0, leftSize);
							}
							tmpBytes = leftBytes;
							data = null;
							captureId = null;
							leftBytes = null;
						} else {
							stop = false;
						}
						captureIdStr = null;
						valueStr = null;
						zreg = null;
						zm = null;
					} else {
						// Data without an id prefix is discarded up to the next newline; 'pong' is
						// the answer to a ping.
						int[] newlineIndeces2 = Extensions.ByteArrayRocks.Locate(tmpBytes, NEWLINE_BYTES);
						if(newlineIndeces2.Length > 0) {
							tmpStr = System.Text.Encoding.UTF8.GetString(tmpBytes, 0, newlineIndeces2[0]);
							if(tmpStr == "pong") {
								Debug.Log("PONG");
							} else {
								Debug.Log("[ignore] " + tmpStr);
							}

							int leftSize = tmpBytes.Length - newlineIndeces2[0] - NEWLINE_LENGTH;
							byte[] leftBytes = new byte[leftSize];
							if(leftSize > 0) {
								System.Buffer.BlockCopy(tmpBytes, newlineIndeces2[0] + NEWLINE_LENGTH, leftBytes, 0, leftSize);
							}
							tmpBytes = leftBytes;
							leftBytes = null;
						} else {
							Debug.LogWarning("newline not found while skipping");
							stop = false;
						}
						newlineIndeces2 = null;
					}
				}
				// The next read starts only after the buffer has been processed, so reads never
				// overlap on recvBuffer.
				local_stm.BeginRead(recvBuffer, 0, recvBuffer.Length, new AsyncCallback(ReadCallback), null);
			} catch (System.Exception e) {
				Debug.LogError("[GameServer] read error: " + e.Message + " with " + callbacks.Count + " active requests");
				Shutdown();
				GameServer.wakeEvent("disconnect", callbacks.Count);
				local_stm = null;
				return;
			}
			local_stm = null;
		}

		private int seqId = 0;
		private int updateId = 0;
		/// <summary>
		/// Only requests sent with a callback get an entry here and a waiter.
		/// </summary>
		private Dictionary<string,MyDelegateMethod> callbacks = new Dictionary<string,MyDelegateMethod>();

		delegate int SimpleDelegate(int a);

		/// <summary>
		/// Writes 'ping' plus a newline and re-arms the timer, so pings repeat every PING_INTERVAL
		/// while no requests are sent; a write error tears the connection down.
		/// </summary>
		public void ping() {
			if (sslStream == null)
				throw new Exception("server connection is not established");

			byte[] send_bytes = System.Text.Encoding.UTF8.GetBytes("ping" + NEWLINE);
			try {
				sslStream.BeginWrite(send_bytes, 0, send_bytes.Length, null, null);
			} catch (System.Exception e) {
				Debug.Log("[GameServer] write error: " + e.Message + " with " + callbacks.Count + " active requests");
				Shutdown();
				GameServer.wakeEvent("disconnect", callbacks.Count);
				return;
			}
			schedulePing();
		}

		private System.Threading.Timer pingTimer;
		public void schedulePing() {
			if(PING_INTERVAL < 0) {
				Debug.Log("ping is disabled");
				return;
			}
			TimeSpan firstTime = new TimeSpan(PING_INTERVAL);
			TimeSpan noNext = new TimeSpan(-1);
			// Change reuses the timer, moving the next ping a full interval from now.
			if(pingTimer != null) {
				pingTimer.Change(firstTime, noNext);
			} else {
				pingTimer = new Timer((s) => {
					ping();
				}, null, firstTime, noNext);
			}
		}

		/// <summary>
		/// Handshake result on an I/O thread. Success stores the stream, starts the read loop,
		/// writes the spec and registers the first push waiter before 'socketReady' is queued.
		/// </summary>
		private void OnClientConnectionAvailable(object sender, SecureConnectionResults args) {
			if (args.AsyncException != null) {
				// An error occurred during the async connection opening
				hadConnectionError = true;
				Debug.LogWarning(args.AsyncException);
				GameServer.wakeEvent("connectFailed", args.AsyncException.Message);
			} else {
				// No exception occured, proceed
				SslStream secureStream = args.SecureStream;
				Debug.Log("[GameServer] established TLS connection (authenticated=" + secureStream.IsAuthenticated + ")");
				sslStream = secureStream;
				secureStream.BeginRead( recvBuffer, 0, recvBuffer.Length, new AsyncCallback(ReadCallback), null);

				sendSpec();
				waitForNextUpdate();

				GameServer.wakeEvent("socketReady");
			}
		}


		private X509CertificateCollection clientCertificates = null;
		private RemoteCertificateValidationCallback certValidationCallback = null;

		private SecureConnectionResultsCallback connectionCallback;
		private bool checkCertificateRevocation = false;
		private AsyncCallback onConnected, onAuthenticateAsClient;
		private TcpClient client = null;
		private string remoteHostName = null;
		private SslProtocols protocols;

		/// <summary>
		/// Indicates whether the client should test certificate revocation.
		/// </summary>
		public bool CheckCertificateRevocation {
			get { return checkCertificateRevocation; }
			set { checkCertificateRevocation = value; }
		}

		/// <summary>
		/// Attempts to connect to the specified IP end point
		/// </summary>
		/// <param name="remoteHostName">The name to provide the when validating certificate validity. e.g. the host name of the endpoint being connected to.</param>
		/// <param name="remoteEndPoint">Remote end point</param>
		public void StartConnecting(string remoteHostName, System.Net.IPEndPoint remoteEndPoint) {
			StartConnecting(remoteHostName, remoteEndPoint, null);
		}

		/// <summary>
		/// Attempts to connect to the specified IP end point
		/// </summary>
		/// <param name="remoteHostName">The name to provide the when validating certificate validity. e.g. the host name of the endpoint being connected to.</param>
		/// <param name="remoteEndPoint">Remote end point</param>
		/// <param name="clientCertificates">An optional collection of client certificates to send to the server when authenticating</param>
		public void StartConnecting(string remoteHostName, IPEndPoint remoteEndPoint, X509CertificateCollection clientCertificates) {
			if (String.IsNullOrEmpty(remoteHostName))
				throw new ArgumentException("Value cannot be null or empty", "remoteHostName");
			if (remoteEndPoint == null)
				throw new ArgumentNullException("remoteEndPoint");

			Debug.Log("[GameServer] connecting to " + remoteEndPoint);
			this.clientCertificates = clientCertificates;
			this.remoteHostName = remoteHostName;
			if (client != null)
				client.Close();
			client = new TcpClient(remoteEndPoint.AddressFamily);
			client.BeginConnect(remoteEndPoint.Address, remoteEndPoint.Port, onConnected, null);
			// After 20 s, if the client exists but no TLS stream was produced and no error was
			// reported, it shuts down and raises 'connectFailed'.
			if(CONNECT_TIMEOUT >= 0) {
				new Timer( (state) => {
					if((client != null) && (sslStream == null) && !hadConnectionError) {
						Debug.LogWarning("[GameServer] connection timed out");
						Shutdown();
						GameServer.wakeEvent("connectFailed", "connection timed out");
					}
				}, null, new TimeSpan(CONNECT_TIMEOUT), new TimeSpan(-1));
			}
		}

		/// <summary>
		/// A failed TCP connect surfaces as an exception from GetStream here and is reported
		/// through connectionCallback.
		/// </summary>
		private void OnConnected(IAsyncResult result) {
			SslStream secureStream = null;
			try {
				// leaveOpen keeps the NetworkStream open when the SslStream closes; Shutdown
				// closes the TcpClient separately.
				bool leaveOpen				= true;
				// Without a validation callback, SslStream uses its default certificate checks;
				// ThreadProc passes null.
				if(certValidationCallback != null) {
					secureStream = new SslStream(client.GetStream(), leaveOpen, certValidationCallback);
				} else {
					secureStream = new SslStream(client.GetStream(), leaveOpen);
				}
				// remoteHostName is the name checked against the server certificate; the stream
				// travels as AsyncState to the completion callback.
				secureStream.BeginAuthenticateAsClient(remoteHostName, clientCertificates, protocols, checkCertificateRevocation, onAuthenticateAsClient, secureStream);
			} catch (Exception ex) {
				Debug.Log("Exception in OnConnected()");
				Debug.Log(ex);
				if (secureStream != null) {
					secureStream.Close();
					secureStream = null;
				}

				// We're done, get the heck out of here
				connectionCallback(this, new SecureConnectionResults(ex));
			}
		}

		private void OnAuthenticateAsClient(IAsyncResult result) {
			// Shutdown nulls client, so a handshake finishing after a connect timeout is ignored.
			if(client == null) return;

			SslStream secureStream = null;
			try {
				secureStream = (result.AsyncState as SslStream);

				// Confirm authentication
				if(!skipEndAuthenticateAsClient) {
					secureStream.EndAuthenticateAsClient(result);
				}

				// We're done, show the result
				connectionCallback(this, new SecureConnectionResults(secureStream));
			} catch (Exception ex) {
				if (secureStream != null) {
					secureStream.Close();
					secureStream = null;
				}

				// We're done, get the heck out of here
				connectionCallback(this, new SecureConnectionResults(ex));
			}
		}

		private int disposed = 0;

		/// <summary>
		/// Releases the ping timer, stream and socket once per setupTLS cycle through the
		/// interlocked counter. Pending requests are failed on every call: each id in sendTimers
		/// without a reply gets a RequestTimeout error, so its callback still runs.
		/// </summary>
		public void Shutdown() {
			if (System.Threading.Interlocked.Increment(ref disposed) == 1) {
				if(pingTimer != null) {
					pingTimer.Dispose();
					pingTimer = null;
				}
				if(sslStream != null) {
					try {
						sslStream.Close();
					} catch (System.Exception e) {
						Debug.LogWarning("stream close error: " + e.Message);
					}
					sslStream = null;
				}
				if (client != null) {
					try {
						client.Close();
					} catch (System.Exception e) {
						Debug.LogWarning("client close error: " + e.Message);
					}
					client = null;
				}
				System.GC.SuppressFinalize(this);
			}
			lock (results) {
				foreach(KeyValuePair<string, Timer> entry in sendTimers) {
					string captureId = entry.Key;
					if(!results.ContainsKey(captureId)) {
						Hashtable result = new Hashtable();
						result.Add("status", "error");
						result.Add("message", "Request timed out");
						result.Add("error", "RequestTimeout");
						results.Add(captureId, result);
					} else {
						Debug.LogWarning("already processed: " + captureId);
					}
					Timer timer = entry.Value;
					if(timer != null) {
						timer.Dispose();
						timer = null;
					}
				}
				sendTimers.Clear();
			}
		}

		private void ThreadProc(object state) {
			setupTLS(new SecureConnectionResultsCallback(OnClientConnectionAvailable), null);

			Dns.BeginGetHostAddresses(host, new AsyncCallback(ResolutionComplete), null);
		}

		private void ResolutionComplete(IAsyncResult ar) {
			try {
				IPAddress[] result = Dns.EndGetHostAddresses(ar);
				// Only the first resolved address is tried; an empty result logs a warning but
				// raises no event.
				if (result.Length > 0) {
					StartConnecting(host, new IPEndPoint(result[0], port));
				} else {
					Debug.LogWarning("Can't resolve " + host + ":" + port);
				}
			} catch (System.Exception e) {
				Debug.LogWarning("[GameServer] connect error: " + e.Message);
				GameServer.wakeEvent("connectFailed", e.Message);
			}
		}

		public void CallApi(string method, Hashtable hash = null, MyDelegateMethod callback = null) {
			send(method, hash, callback);
		}

		/// <summary>
		/// Announces that this client accepts deflate frames; it carries no sequence id and no
		/// reply tracking.
		/// </summary>
		protected void sendSpec() {
			if (sslStream == null)
				throw new Exception("server connection is not established");

			byte[] send_bytes = System.Text.Encoding.UTF8.GetBytes("spec:" + CLIENT_SPEC + NEWLINE);
			try {
				sslStream.BeginWrite(send_bytes, 0, send_bytes.Length, null, null);
			} catch (System.Exception e) {
				Debug.Log("[GameServer] write error: " + e.Message + " with " + callbacks.Count + " active requests");
				Shutdown();
				GameServer.wakeEvent("disconnect", callbacks.Count);
			}
		}

		/// <summary>
		/// Frames a request as 'seqId:method[:json]' plus a newline. At DEFLATE_THRESHOLD or more
		/// it becomes 'seqId:z&lt;len&gt;:' followed by zlib bytes and no newline. Throws when not
		/// connected.
		/// </summary>
		public void send(string method, Hashtable hash = null, MyDelegateMethod callback = null) {
			if (sslStream == null)
				throw new Exception("server connection is not established");

			seqId++;
			string idStr = System.Convert.ToString(seqId);
			if (callback != null) {
				this.callbacks[idStr] = callback;
				// The waiter polls results until the reply or an error entry for this id appears.
				GameServer.addCoroutine(idStr);
			}

			string tmpStr = method;

			byte[] tmpBytes;
			byte[] tmpBytes_z = null;
			int totalSize = 0;

			if (hash != null) {
				tmpStr += ":" + JSON.JsonEncode(hash);
			}
			// For 'auth/login' only the method name is logged, not the payload.
			Debug.Log("[send] " + seqId + ":" + (method == "auth/login" ? method : tmpStr));

			bool deflated = false;
			if((DEFLATE_THRESHOLD >= 0) && (tmpStr.Length >= DEFLATE_THRESHOLD)) {
				long start = DateTime.Now.Ticks;
				byte[] tmpBytes2 = System.Text.Encoding.UTF8.GetBytes(tmpStr);
				byte[] tmpBytes3 = Ionic.Zlib.ZlibStream.CompressBuffer(tmpBytes2);
				// The receiver uses this byte count instead of a newline to find the frame end,
				// e.g. 500 chars compressing to 120 bytes go out as '4:z120:' plus 120 bytes.
				tmpBytes_z = System.Text.Encoding.UTF8.GetBytes("z" + tmpBytes3.Length + ":");
				tmpBytes = tmpBytes3;
				totalSize += tmpBytes_z.Length + tmpBytes.Length;
				deflated = true;
				Debug.Log("[compress] " + tmpBytes2.Length + " -> " + tmpBytes3.Length + " (" + ((DateTime.Now.Ticks - start) / 10000) + " ms)");
			} else {
				tmpBytes = System.Text.Encoding.UTF8.GetBytes(tmpStr);
				totalSize += tmpBytes.Length;
			}
			// The buffer is sized from the id prefix, optional z header, body and optional
			// newline, then filled in that order.
			byte[] tmpBytes1 = System.Text.Encoding.UTF8.GetBytes(seqId + ":");
			totalSize += tmpBytes1.Length;
			if(!deflated) {
				totalSize += NEWLINE_LENGTH;
			}

			byte[] tmpBytes3_n = new byte[totalSize];
			int start_idx = tmpBytes1.Length;
			System.Buffer.BlockCopy(tmpBytes1, 0, tmpBytes3_n, 0, start_idx);
			if(tmpBytes_z != null) {
				System.Buffer.BlockCopy(tmpBytes_z, 0, tmpBytes3_n, start_idx, tmpBytes_z.Length);
				start_idx += tmpBytes_z.Length;
			}
			System.Buffer.BlockCopy(tmpBytes, 0, tmpBytes3_n, start_idx, tmpBytes.Length);
			if(!deflated) {
				start_idx += tmpBytes.Length;
				System.Buffer.BlockCopy(NEWLINE_BYTES, 0, tmpBytes3_n, start_idx, NEWLINE_LENGTH);
			}

			// On expiry it stores a RequestTimeout error unless a reply arrived. If still
			// connected it drops the whole connection, and Shutdown then fails every other pending
			// request.
			if(API_TIMEOUT >= 0) {
				Timer timer = null;
				timer = new Timer((state) => {
					lock (results) {
						sendTimers.Remove(idStr);
						if(!results.ContainsKey(idStr)) {
							Hashtable result = new Hashtable();
							result.Add("status", "error");
							result.Add("message", "Request timed out");
							result.Add("error", "RequestTimeout");
							results.Add(idStr, result);
						} else {
							Debug.LogWarning("already processed: " + idStr);
						}
					}
					if(sslStream != null) {
						GameServer.wakeEvent("disconnect", callbacks.Count);
						Debug.Log("[GameServer] disconnected (request timed out) with " + callbacks.Count + " active requests");
						Shutdown();
					}
					if(timer != null) {
						timer.Dispose();
						timer = null;
					}
				}, null, new TimeSpan(API_TIMEOUT) /*firstTime*/, new TimeSpan(-1) /*noNext*/);
				// ReadCallback accepts a reply only while its id is present here.
				lock (results) sendTimers.Add(idStr, timer);
			}

			try {
				sslStream.BeginWrite(tmpBytes3_n, 0, tmpBytes3_n.Length, null, null);
			} catch (System.Exception e) {
				Debug.Log("[GameServer] write error: " + e.Message + " with " + callbacks.Count + " active requests");
				Shutdown();
				GameServer.wakeEvent("disconnect", callbacks.Count);
				return;
			}

			// Every successful send pushes the next ping a full interval away.
			schedulePing();
			tmpBytes3_n = null;
		}

		/// <summary>
		/// Main-thread coroutine that polls results once per frame until the id appears and takes
		/// the entry out. 'u' ids become 'update' events; others run and then forget their
		/// callback.
		/// </summary>
		public IEnumerator waitForID(string id) {
			Hashtable result;
			while (true) {
				lock (results) if (results.TryGetValue(id, out result)) { results.Remove(id); break; }
				yield return null;
			}

			if(id[0] == 'u') {
				string method = (string) result["method"];
				if(method != null) {
					// The number after 'u' orders pushes; a push older than the last one
					// dispatched for the same method is dropped, e.g. u5 arriving after u7.
					int resultId = System.Convert.ToInt32(id.Substring(1));
					bool has = lastUpdateIds.ContainsKey(method);
					if(has && (resultId < lastUpdateIds[method])) {
						Debug.Log("ignored(old): " + JSON.JsonEncode(result));
						yield break;
					}
					if(has) {
						lastUpdateIds[method] = resultId;
					} else {
						lastUpdateIds.Add(method, resultId);
					}
				}
				EventDispatcher.dispatchEvent<Hashtable>("update", result);
			} else {
				// Numeric ids get a waiter only from send with a callback, so the entry exists
				// here.
				MyDelegateMethod callback = callbacks[id];
				callbacks.Remove(id);
				if (callback != null) {
					callback(result);
				}
				callback = null;
			}
			result = null;
		}
	}

	/// <summary>
	/// Pairs an event name with its argument for dispatch on the main thread.
	/// </summary>
	private class EventToWake {
		public string method;
		public System.Object val;

		public EventToWake(string method, object val) {
			this.method = method;
			this.val = val;
		}
	}

	public void OnApplicationDestroy(String empty) {
		Debug.Log("OnApplicationDestroy");
		OnApplicationQuit();
	}

	/// <summary>
	/// Counts are read outside the locks; Update is the only code that dequeues.
	/// </summary>
	private void Update() {
		while (coroutines.Count > 0) {
			string id;
			lock (coroutines) id = (string) coroutines.Dequeue();
			StartCoroutine(headWorker.waitForID(id));
		}
		while (eventsToWake.Count > 0) {
			EventToWake eventToWake;
			lock (eventsToWake) eventToWake = (EventToWake) eventsToWake.Dequeue();
			EventDispatcher.dispatchEvent<object>(eventToWake.method, eventToWake.val);
			eventToWake = null;
		}
	}

	/// <summary>
	/// Callable from any thread; needs instance, which the static constructor creates.
	/// </summary>
	public static void wakeEvent(string id, System.Object val = null) {
		lock (instance.eventsToWake) instance.eventsToWake.Enqueue(new EventToWake(id, val));
	}

	public static void addCoroutine(string id) {
		lock (instance.coroutines) instance.coroutines.Enqueue(id);
	}

	public static void Login(Hashtable hash, MyDelegateMethod callback = null) {
		GameServer.CallApi("auth/login", hash, callback);
	}

	/// <summary>
	/// No callback, so no waiter is registered and the reply is never handed to game code.
	/// </summary>
	public static void CallApi(string method, Hashtable hash = null) {
		GameServer.CallApi(method, hash, null);
	}

	/// <summary>
	/// SHA-512 over the UTF-8 bytes of password followed by login, as Base64; the 64-byte digest
	/// always encodes to 88 characters.
	/// </summary>
	public static string MakeHashedPassword(string login, string password) {
		var str = password + login;
		HashAlgorithm ha = new SHA512Managed();
		var bin = System.Text.Encoding.UTF8.GetBytes(str);
		var hash = ha.ComputeHash(bin);
		return System.Convert.ToBase64String(hash);
	}

	public static void CallApi(string method, Hashtable hash = null, MyDelegateMethod callback = null) {
		headWorker.CallApi(method, hash, callback);
	}

	/// <summary>
	/// Shuts down any existing worker, whose pending requests then get error results, and builds a
	/// new one that starts connecting at once.
	/// </summary>
	public static void init() {

		if(GameServer.headWorker != null) {
			GameServer.headWorker.Shutdown();
			Debug.Log("reconnecting to server");
		}

		GameServer.headWorker = new Worker(host, port);
	}

	/// <summary>
	/// After this CallApi has no worker until init runs again.
	/// </summary>
	private void OnApplicationQuit() {
		Debug.Log("OnApplicationQuit");
		if(GameServer.headWorker != null) {
			GameServer.headWorker.Shutdown();
			GameServer.headWorker = null;
		}
	}

	/// <summary>
	/// Runs on first use of the class, creating the GameObject and the instance that wakeEvent and
	/// addCoroutine enqueue on.
	/// </summary>
	static GameServer() {
		go = new GameObject("GameServer");
		instance = go.AddComponent<GameServer>();
	}
}
