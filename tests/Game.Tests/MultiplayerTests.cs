/*
 * Tests of the UDP multiplayer layer. They cover MessageUDP's encoding, fragmenting, confirmation
 * and resend delay, and ClientConnectionUDP still reading after its first send met a closed port.
 * They also cover NetworkManager's lockstep, in which two peers exchanging frames must run the
 * same commands at the same frame numbers. Every datagram goes through ReadDatagram, which turns
 * it into ASCII bytes and back, as a socket would carry it. The lockstep test drives both peers
 * from one loop with uneven clocks and delayed delivery, and records the commands instead of
 * playing them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class MultiplayerTests
{
	/// <summary>
	/// Records what each frame runs instead of running it on a Battle.
	/// </summary>
	private class RecordingNetworkManager : NetworkManager
	{
		/// <summary>
		/// Each entry reads "frame side command"; the final assertions split entries on spaces and
		/// compare the two peers' lists.
		/// </summary>
		public List<string> m_listExecuted = new List<string>();

		protected override void ExecuteCommand(ESide eSide, string strCommand)
		{
			m_listExecuted.Add(CurrentFrame + " " + eSide + " " + strCommand);
		}
	}

	private static MessageUDP ReadDatagram(string strDatagram)
	{
		// Datagrams travel as ASCII bytes.
		byte[] arrBytes = Encoding.ASCII.GetBytes(strDatagram);
		// Encoding.ASCII turns any non-ASCII character into '?', so this check fails on an
		// encoding that is not pure ASCII instead of letting it change silently.
		Assert.Equal(strDatagram, Encoding.ASCII.GetString(arrBytes));
		return new MessageUDP(Encoding.ASCII.GetString(arrBytes));
	}

	[Fact]
	public void MessageIsReadBackFromItsEncoding()
	{
		// The data contains '|', '=', ',', ';' and negative numbers, to show that separator
		// characters in the data survive encoding.
		string strData = "Frames|12|3=Build,Cottage,4096,-8192,0;Do,OrderAttack";
		MessageUDP sent = new MessageUDP("client1", 7, strData);
		Assert.False(sent.IsDataFragmented());

		MessageUDP received = ReadDatagram(sent.GetFullEncodedMessage());
		Assert.True(received.IsValid());
		Assert.Equal(MessageUDP.EMessageType.Sending, received.MessageType);
		Assert.Equal("client1", received.UniqueClientID);
		Assert.Equal(7, received.MessageNumber);
		Assert.False(received.IsDataFragmented());
		Assert.True(received.IsCompletelyReceived());
		Assert.Equal(strData, received.Data);

		// The two-argument constructor builds the confirmation of message 7, which has its own
		// type and is not fragmented.
		MessageUDP confirmation = ReadDatagram(new MessageUDP("client1", 7).GetFullEncodedMessage());
		Assert.True(confirmation.IsValid());
		Assert.Equal(MessageUDP.EMessageType.Confirming, confirmation.MessageType);
		Assert.Equal(7, confirmation.MessageNumber);
		Assert.False(confirmation.IsDataFragmented());

		// Free text, and a datagram with "x" in the third field, are both rejected by IsValid.
		Assert.False(new MessageUDP("not a datagram").IsValid());
		Assert.False(new MessageUDP("S|client1|x|0|1|data").IsValid());
	}

	[Fact]
	public void FragmentedMessageIsReadBackFromItsFragments()
	{
		// Three hundred items with '|', '?', '%', accented and CJK characters and newlines make
		// the data long enough to need several fragments. They also check that non-ASCII text
		// survives fragmenting.
		StringBuilder sb = new StringBuilder("Setup|");
		for (int i = 0; i < 300; i++)
		{
			sb.Append("|Item").Append(i).Append("?1 100% \u00e9\u4e2d\n");
		}
		string strData = sb.ToString();

		MessageUDP sent = new MessageUDP("client2", 3, strData);
		Assert.True(sent.IsDataFragmented());
		List<int> listFragments = sent.AllFragmentIDs().ToList();
		Assert.Equal(sent.FragmentsCount, listFragments.Count);

		// The fragments arrive in reverse order.
		MessageUDP received = null;
		foreach (int nFragment in Enumerable.Reverse(listFragments))
		{
			string strDatagram = sent.GetEncodedMessageFragment(nFragment);
			// Every fragment must be pure ASCII and at most 40 characters longer than
			// MaxFragmentLength.
			Assert.True(strDatagram.All(c => c < 0x80));
			Assert.True(strDatagram.Length <= MessageUDP.MaxFragmentLength + 40);

			MessageUDP fragment = ReadDatagram(strDatagram);
			Assert.True(fragment.IsValid());
			Assert.True(fragment.IsDataFragmented());
			// A received fragment reports its own ID in FragmentConfirmed, the same property that
			// a confirmation uses.
			Assert.Equal(nFragment, fragment.FragmentConfirmed);
			Assert.Equal(3, fragment.MessageNumber);
			// The first fragment to arrive becomes the message being assembled and the later ones
			// are added to it. Until the last one arrives, Data stays null.
			if (received == null)
			{
				received = fragment;
			}
			else
			{
				Assert.False(received.IsCompletelyReceived());
				Assert.Null(received.Data);
				received.ReceivedNewFragment(fragment.FragmentConfirmed, fragment.GetMessageFragmentData(fragment.FragmentConfirmed));
			}

			// Each fragment is confirmed on its own; the sender then resends only the others.
			MessageUDP confirmation = ReadDatagram(new MessageUDP("client2", 3, fragment.FragmentConfirmed, fragment.FragmentsCount).GetFullEncodedMessage());
			Assert.Equal(MessageUDP.EMessageType.Confirming, confirmation.MessageType);
			Assert.True(confirmation.IsDataFragmented());
			Assert.False(sent.IsCompletelySent());
			// Removing a confirmed fragment takes it out of AllFragmentIDs. IsCompletelySent
			// becomes true only when every fragment is gone.
			sent.RemoveFragmentAfterConfirmation(confirmation.FragmentConfirmed);
			Assert.DoesNotContain(nFragment, sent.AllFragmentIDs());
		}

		Assert.True(received.IsCompletelyReceived());
		Assert.Equal(strData, received.Data);
		Assert.True(sent.IsCompletelySent());
		Assert.Empty(sent.AllFragmentIDs());
	}

	[Fact]
	public void SentMessageWaitsBeforeResending()
	{
		MessageUDP sent = new MessageUDP("client3", 1, "Ping");
		Assert.True(sent.NeedsResending());
		// A new message is due at once; DelayResending puts off its next send.
		sent.DelayResending();
		Assert.False(sent.NeedsResending());
	}

	[Fact]
	public async Task ReceivingGoesOnAfterTheServersPortWasUnreachable()
	{
		// A port of this machine that nobody listens on yet.
		UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		IPEndPoint serverEndPoint = (IPEndPoint)probe.Client.LocalEndPoint;
		// Closing the probe frees the port, so nothing listens on it when the first message goes
		// out.
		probe.Close();

		// As ActionServer connects; the first message meets the closed port, which the system answers.
		UdpClient udpClient = new UdpClient();
		// Connect fixes the remote end, so the system's reply that the port is unreachable comes
		// back to this socket on its next receive.
		udpClient.Connect(serverEndPoint);
		ClientConnectionUDP connection = new ClientConnectionUDP("client4", udpClient, serverEndPoint);
		connection.WriteLine("Pair|Order|Auto");
		// With nothing listening, the timed read must give back an empty string instead of
		// throwing.
		Assert.Equal(string.Empty, connection.BlockToReadLine(300));

		// The server comes up on that port and answers.
		using (UdpClient server = new UdpClient(serverEndPoint))
		{
			byte[] arrBytes = Encoding.ASCII.GetBytes(new MessageUDP("client4", 1, "Paired").GetFullEncodedMessage());
			// The answer is sent to the local end point that the client's socket was bound to when
			// it sent.
			server.Send(arrBytes, arrBytes.Length, (IPEndPoint)udpClient.Client.LocalEndPoint);
			// Read apart from the test, so that a read that never returns fails it instead of hanging it.
			Task<string> read = Task.Run(() =>
			{
				string strLine = string.Empty;
				// Up to twenty reads of 100 each, stopping at the first line that is not empty.
				for (int i = 0; i < 20 && strLine.Length == 0; i++)
				{
					strLine = connection.BlockToReadLine(100);
				}
				return strLine;
			});
			// The test allows five seconds. Disconnect runs before the asserts, so it happens
			// whether or not the read returned.
			bool bReturned = await Task.WhenAny(read, Task.Delay(5000)) == read;
			connection.Disconnect();
			Assert.True(bReturned);
			Assert.Equal("Paired", await read);
		}
	}

	[Fact]
	public void TwoPeersRunTheSameCommandsAtTheSameFrame()
	{
		RecordingNetworkManager order = new RecordingNetworkManager();
		RecordingNetworkManager chaos = new RecordingNetworkManager();
		order.Start(null, null);
		chaos.Start(null, null);
		// Before BeginMatch the frame is -1 and nothing can play. After it the frame is 0, there
		// is still nothing to play, and no movie is available.
		Assert.Equal(-1, order.CurrentFrame);
		Assert.False(order.CanPlay());

		order.BeginMatch(ESide.Order);
		chaos.BeginMatch(ESide.Chaos);
		Assert.Equal(0, order.CurrentFrame);
		Assert.False(order.CanPlay());
		Assert.Equal(FixedPoint.Zero, order.GetMovieAvailableInSeconds());

		FixedPoint fFrame = NetworkManager.FrameDuration;
		FixedVector3 vPosition = new FixedVector3(new FixedPoint(12.5f), new FixedPoint(-3.25f), 0);
		Queue<string> toChaos = new Queue<string>();
		Queue<string> toOrder = new Queue<string>();

		// Over three hundred steps Order's clock advances 0.7 of a frame and Chaos's 1.3, so the
		// two peers are at different frames when each command is added.
		for (int nStep = 0; nStep < 300; nStep++)
		{
			// The peers add the commands at different moments of their own time.
			if (nStep == 10) order.AddCommand("OrderAttack");
			if (nStep == 30) order.AddBuyBuildingCommand(ELevelObj.Cottage, vPosition);
			if (nStep == 30) chaos.AddHireWarriorCommand(EWarrior.Orc, vPosition);
			if (nStep == 31) chaos.AddCastSpellCommand(ESpell.Berserker, vPosition);
			if (nStep == 60) chaos.AddCommand("ChaosDefend");
			if (nStep == 61) order.AddEnchantBuildingCommand(EEnchantment.Repair, vPosition);
			if (nStep == 90) order.AddSellBuildingCommand(vPosition);
			if (nStep == 90) chaos.AddTargetBuildingCommand(true, 42);

			// Their clocks run at different paces; a peer may run its own frames before they go
			// out (as Battle does before the ActionServer sends them), and they arrive late.
			order.Update(fFrame * 0.7f);
			chaos.Update(fFrame * 1.3f);
			while (order.CanPlay()) order.ExecuteCommands();
			while (chaos.CanPlay()) chaos.ExecuteCommands();

			// TakeFramesToSend returns null when there is nothing new, so only real payloads are
			// queued.
			string strFrames = order.TakeFramesToSend();
			if (strFrames != null) toChaos.Enqueue(strFrames);
			strFrames = chaos.TakeFramesToSend();
			if (strFrames != null) toOrder.Enqueue(strFrames);
			// Order's frames reach Chaos every third step and Chaos's reach Order every seventh,
			// so each peer gets its opponent's frames late and in batches.
			if (nStep % 3 == 0) while (toChaos.Count > 0) chaos.ReceivedOpponentFrames(toChaos.Dequeue());
			if (nStep % 7 == 0) while (toOrder.Count > 0) order.ReceivedOpponentFrames(toOrder.Dequeue());
		}

		// The rest of the movie.
		order.Update(fFrame * 100);
		chaos.Update(fFrame * 100);
		// After both clocks move on by a hundred frames, one last exchange lets each peer play
		// everything the other sent.
		chaos.ReceivedOpponentFrames(order.TakeFramesToSend());
		order.ReceivedOpponentFrames(chaos.TakeFramesToSend());
		Assert.True(order.GetMovieAvailableInSeconds() > 0);
		while (order.CanPlay()) order.ExecuteCommands();
		while (chaos.CanPlay()) chaos.ExecuteCommands();

		// Eight commands were added, four per side. Both peers must have run all of them, in the
		// same order and at the same frames.
		Assert.Equal(8, order.m_listExecuted.Count);
		Assert.Equal(order.m_listExecuted, chaos.m_listExecuted);
		Assert.Equal(order.CurrentFrame, chaos.CurrentFrame);
		Assert.Equal(FixedPoint.Zero, order.GetMovieAvailableInSeconds());
		// Once everything is played no movie is left, and its total length is the frame count
		// times FrameDuration.
		Assert.Equal(fFrame * order.CurrentFrame, order.GetMovieTotalLengthInSeconds());

		// Each side's commands run as that side; Order's run first within a frame.
		Assert.Contains(order.m_listExecuted, s => s.EndsWith(" Order Do,OrderAttack"));
		Assert.Contains(order.m_listExecuted, s => s.Contains(" Chaos Hire,Orc,"));
		// AddTargetBuildingCommand(true, 42) is run as "Target,1,42".
		Assert.Contains(order.m_listExecuted, s => s.EndsWith(" Chaos Target,1,42"));
		// The frame number is the first space-separated field of each entry, and the numbers must
		// not decrease.
		List<int> listFrames = order.m_listExecuted.Select(s => int.Parse(s.Split(' ')[0])).ToList();
		Assert.Equal(listFrames.OrderBy(n => n).ToList(), listFrames);
		// Within one frame no Order command may follow a Chaos command.
		for (int i = 1; i < order.m_listExecuted.Count; i++)
		{
			if (listFrames[i] == listFrames[i - 1])
			{
				Assert.False(order.m_listExecuted[i].Contains(" Order ") && order.m_listExecuted[i - 1].Contains(" Chaos "));
			}
		}
	}
}
