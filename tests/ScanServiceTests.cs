using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using FastFotoCore.ScanJob.Protocols;
using FastFotoCore.TransportClientServer;
using TWAINWorkingGroup;
using TWAINWorkingGroupToolkit;
using Xunit;

namespace FastFoto.Tests
{
	/// <summary>
	/// The scanner helper (003, run with mono as its own process) against the simulated scanner, driven over the
	/// transport the way ScanJob drives it.
	/// </summary>
	public class ScanServiceTests
	{
		/// <summary>
		/// Runs ScanService.exe under mono, gives it this server's port, and sorts what it sends.
		/// TWAIN replies go to responsesQueue under their message number, pings get a Pong on the
		/// same number, and everything else waits in messages for Next.
		/// </summary>
		sealed class Helper : IDisposable
		{
			readonly TransportServer _server = new TransportServer();
			readonly Process _process;
			public readonly BlockingCollection<object> messages = new BlockingCollection<object>();

			public Helper(string feeder, string home)
			{
				_server.handleMessageDelegate += m =>
				{
					if (m.message is TwainResponse) _server.responsesQueue[m.messageNumber] = m.message;
					else if (m.message is Ping) _server.SendMessageAsync(new Pong(), m.messageNumber);
					else messages.Add(m.message);
				};
				_server.InitializeConnection();
				var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScanService.exe");
				var info = new ProcessStartInfo("mono", $"\"{exe}\" {_server.listenerPort}") { UseShellExecute = false };
				// Both paths point at the test home, and the feeder folder reaches the helper
				// through FASTFOTO_FEEDER.
				info.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
				info.EnvironmentVariables["TMPDIR"] = home;
				info.EnvironmentVariables[SimulatedFeeder] = feeder;
				_process = Process.Start(info);
				// AcceptClient runs on a task so the wait can give up after 30 s.
				Assert.True(Task.Run(() => _server.AcceptClient()).Wait(30000), "ScanService did not connect");
				_server.BeginReading("test");
			}

			public TwainResponse Send(TWAIN.DAT dat, TWAIN.MSG msg, string memRef = null)
			{
				object response = null;
				_server.SendMessageSync(new TwainRequest { dg = TWAIN.DG.CONTROL, dat = dat, msg = msg, sz_memRef = memRef },
					r => response = r);
				// Fails when the callback set nothing or set something other than a TwainResponse.
				return Assert.IsType<TwainResponse>(response);
			}

			public void Cancel() => _server.SendMessageAsync(new CancelScan());

			/// <summary>
			/// Sent without waiting for a reply. Its outcome arrives later as a message that Next
			/// reads.
			/// </summary>
			public void Enable() =>
				_server.SendMessageAsync(new TwainRequest { dg = TWAIN.DG.CONTROL, dat = TWAIN.DAT.USERINTERFACE, msg = TWAIN.MSG.ENABLEDS, sz_memRef = "0,0" });

			public T Next<T>()
			{
				object message;
				Assert.True(messages.TryTake(out message, 20000), "no message from ScanService");
				return Assert.IsType<T>(message);
			}

			public void Dispose()
			{
				_server.Disconnect();
				// After the disconnect the process gets ten seconds to exit and is then killed.
				if (!_process.WaitForExit(10000)) _process.Kill();
			}
		}

		const string SimulatedFeeder = "FASTFOTO_FEEDER";

		static void Open(Helper helper)
		{
			// OPENDS takes the identity string that GETFIRST returned.
			var identity = helper.Send(TWAIN.DAT.IDENTITY, TWAIN.MSG.GETFIRST);
			Assert.Equal(TWAINCSToolkit.STS.SUCCESS, helper.Send(TWAIN.DAT.IDENTITY, TWAIN.MSG.OPENDS, identity.sz_memRef).sts);
		}

		[Fact]
		public void AfterACancelledBatchAndAnEmptyFeederTheNextBatchScans()
		{
			var home = TestHome.Init();
			var feeder = Directory.CreateDirectory(Path.Combine(home, "feeder")).FullName;
			using (var helper = new Helper(feeder, home))
			{
				Open(helper);
				helper.Cancel();
				helper.Enable();
				helper.Next<ScanDone>();
				// The cancel ended that batch; the next one opens, and its empty feeder fails the enable.
				Open(helper);
				helper.Enable();
				helper.Next<ErrorMessage>();
				// The failed enable closed the source; a batch after it, as the app starts one, ends with ScanDone.
				using (var bitmap = new Bitmap(60, 40))
					bitmap.Save(Path.Combine(feeder, "1.jpg"), ImageFormat.Jpeg);
				// The one image just saved makes this batch report scannedCount 1.
				Open(helper);
				helper.Enable();
				helper.Next<ScanUpdate>();
				Assert.Equal(1, helper.Next<ScanDone>().scannedCount);
			}
		}

		[Fact]
		public void AConnectionClosedInTheMiddleOfAMessageDisconnects()
		{
			var server = new TransportServer();
			var disconnected = new ManualResetEventSlim();
			server.onDisconnectDelegate += disconnected.Set;
			server.InitializeConnection();
			using (var peer = new TcpClient(Transport.connectionIp, server.listenerPort.Value))
			{
				server.AcceptClient();
				server.BeginReading("test");
				// The length says 100 bytes; the peer goes away after 3.
				peer.GetStream().Write(new byte[] { 100, 0, 0, 0, 1, 2, 3 }, 0, 7);
			}
			// Passes only if a read cut short at 3 of 100 bytes ends in onDisconnectDelegate.
			Assert.True(disconnected.Wait(10000), "the reader did not notice the closed connection");
		}
	}
}
