/*
 * Checks packet and value helpers without a server: a packet built by setup_pkt must come through
 * compresspkt and uncompresspkt unchanged, and a few value conversions must keep their form.
 */
using Alravia.Data;
using Xunit;

namespace Alravia.Tests
{
	public class PacketTests
	{
		[Fact]
		public void CompressedPacketKeepsArgumentsRunsAndNegativeInfo()
		{
			AlraviaServerInterface rsi = new AlraviaServerInterface();
			byte[] pkt = new byte[AlraviaServerInterface.MAX_RSI_PKTSIZE + 1];
			// A run of 200 spaces and a run of five 0x01 characters give the compressor repeats to
			// shrink, and the round trip must restore both runs as well as the empty third
			// argument.
			string run = new string(' ', 200) + "x" + new string('\x0001', 5);
			rsi.setup_pkt(pkt, AlraviaServerInterface.PKT_TYPE_OK, -2, 3, new string[] { "alpha", run, "" });
			// The measured length goes into the first eight bytes through itoh, and the packet
			// type into byte 8, before the packet is compressed.
			int len = AlraviaMinLibrary.strlen(pkt);
			AlraviaMinLibrary.itoh(len, 8, pkt);
			pkt[8] = (byte) AlraviaServerInterface.PKT_TYPE_OK;

			byte[] cpkt = new byte[AlraviaServerInterface.MAX_RSI_PKTSIZE + 1];
			int clen = rsi.compresspkt(pkt, cpkt, len);
			Assert.True(clen < len);

			byte[] upkt = new byte[AlraviaServerInterface.MAX_RSI_PKTSIZE + 1];
			Assert.Equal(len, rsi.uncompresspkt(cpkt, upkt, clen));
			Assert.Equal(AlraviaServerInterface.PKT_TYPE_OK, (char) rsi.getpkt_type(upkt));
			Assert.Equal(-2, rsi.getpkt_info(upkt));
			Assert.Equal(3, rsi.getpkt_argc(upkt));
			Assert.Equal("alpha", rsi.getpkt_argument(upkt, 0));
			Assert.Equal(run, rsi.getpkt_argument(upkt, 1));
			Assert.Equal("", rsi.getpkt_argument(upkt, 2));
		}

		[Fact]
		public void ValuesKeepTheirFormInTextAndBack()
		{
			// With the arguments 3 and 0, both helpers must turn -123 into exactly three bytes.
			Assert.Equal(3, AlraviaMinLibrary2.numericToBytes(3, 0, -123).Length);
			Assert.Equal(3, AlraviaVariable.numericToBytes(3, 0, -123).Length);
			Assert.Equal(new System.TimeSpan(10, 20, 30), AlraviaVariable.stringToDate("10:20:30").TimeOfDay);
			Assert.Equal("10", AlraviaVariable.month("10"));
			// month pads a one-digit month to two digits, and toVBSParameter quotes the text and
			// doubles each embedded quote.
			Assert.Equal("05", AlraviaVariable.month("5"));
			Assert.Equal("\"say \"\"hi\"\"\"", new AlraviaVariable("say \"hi\"").toVBSParameter());
		}
	}
}
