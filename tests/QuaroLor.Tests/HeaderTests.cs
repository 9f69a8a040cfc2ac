/*
 * Tests Header.detect on images built in memory: which mapper address picks which SMS type and
 * region, the region nibble at 0x7FFF, the smallest images, and a 32 KB SNES LoROM.
 */
using QuaroLor;
using Xunit;

namespace QuaroLor.Tests
{
	public class HeaderTests
	{
		// An SMS image as Cart.loadFile hands it over: whole KB, with "ld (nnnn),a" writes to the
		// given mapper address.
		private static Header detect(uint kb, ushort mapper, int writes, int at0x7FFF = -1, int last = -1)
		{
			byte[] data = new byte[kb * 1024];
			for (int i = 0; i < writes; i++) {
				// Each write takes three bytes from 0x100: opcode 0x32, then the address low byte
				// first. For 0xFFFF and four writes, this fills 0x100 to 0x10B with 32 FF FF.
				data[0x100 + i * 3] = 0x32;
				data[0x101 + i * 3] = (byte)mapper;
				data[0x102 + i * 3] = (byte)(mapper >> 8);
			}
			if (at0x7FFF >= 0)
				data[0x7FFF] = (byte)at0x7FFF;
			if (last >= 0)
				data[data.Length - 1] = (byte)last;
			var header = new Header((uint)data.Length, data);
			header.detect(Cart._System.SMS);
			return header;
		}

		[Theory]
		[InlineData(0xFFFF, Header.Type.SMS_ROM_GENERIC, Header.Region.USA)]
		[InlineData(0x8000, Header.Type.SMS_ROM_CODEMASTERS, Header.Region.EUROPE)]
		[InlineData(0xA000, Header.Type.SMS_ROM_KOREAN, Header.Region.JAPAN)]
		public void MapperWritesPickTheType(int mapper, Header.Type type, Header.Region region)
		{
			Header header = detect(64, (ushort)mapper, 4);
			Assert.Equal(type, header.getType());
			Assert.Equal(region, header.getRegion());
			// Each of the three types must report 8 KB of SRAM.
			Assert.Equal(8192u, header.getSramSize());
		}

		[Fact]
		public void SmallImageWithoutMapperWritesIsNotBanked()
		{
			Header header = detect(16, 0, 0);
			Assert.Equal(Header.Type.SMS_ROM_NO_BANK_SWITCHING, header.getType());
			Assert.Equal(Header.Region.JAPAN, header.getRegion());
		}

		[Fact]
		public void RegionNibbleAt0x7FFFOfAGenericImage()
		{
			Assert.Equal(Header.Region.JAPAN, detect(32, 0xFFFF, 1, 0x3C).getRegion());
			// Only the byte at 0x7FFF differs and its low nibble is C in both, so the upper nibble
			// alone turns JAPAN into USA.
			Assert.Equal(Header.Region.USA, detect(32, 0xFFFF, 1, 0x4C).getRegion());
		}

		[Fact]
		public void SmallImageEndingInTheWriteOpcodeIsRead()
		{
			// The final 0x32 has no address bytes after it, so detection must not read past the
			// end.
			Assert.Equal(Header.Type.SMS_ROM_NO_BANK_SWITCHING, detect(1, 0, 0, -1, 0x32).getType());
		}

		[Fact]
		public void SmallestSnesLoRomIsReadAtItsHeader()
		{
			// 32 KB with the reset vector 0x8000 pointing at "sei", so only LoROM scores.
			byte[] data = new byte[32768];
			data[0] = 0x78;
			// This is the high byte of the reset vector at 0x7FFC, making it 0x8000.
			data[0x7FFD] = 0x80;
			var header = new Header((uint)data.Length, data);
			header.detect(Cart._System.SNES);
			Assert.Equal(Header.Type.SNES_LOROM, header.getType());
		}
	}
}
