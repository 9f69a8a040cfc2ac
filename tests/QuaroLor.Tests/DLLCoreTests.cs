/*
 * Runs one SMS session through DLLCore: the core is chosen first, cart memory is handed over, the
 * image is mapped, video and sound setup must succeed, then power, enter, reset and clearVideo run
 * in that order.
 */
using System;
using QuaroLor;
using Xunit;

namespace QuaroLor.Tests
{
	public class DLLCoreTests
	{
		[Fact]
		public void SmsSystemIsRoutedToSmsCore()
		{
			DLLCore.assignCore(Cart._System.SMS);
			var rom = new Memory(32768);
			var sram = new Memory(8192);
			var slotArom = new Memory();
			// All three are pinned before their data goes to the core, and the finally block
			// unpins them even when an assertion fails.
			rom.pinning(); sram.pinning(); slotArom.pinning();
			try {
				DLLCore.coreTest();
				DLLCore.smsSetCartMemory(rom.getData(), rom.getSize(), sram.getData(), sram.getSize(), slotArom.getData(), slotArom.getSize());
				DLLCore.map(Header.Type.SMS_ROM_GENERIC, Header.Region.USA, 1);
				Assert.True(DLLCore.initVideo(IntPtr.Zero, 300, 225, false, false));
				Assert.True(DLLCore.initSound(true, 100, 300, 50));
				DLLCore.power();
				DLLCore.enter();
				DLLCore.reset();
				DLLCore.clearVideo();
			} finally {
				rom.unpinning(); sram.unpinning(); slotArom.unpinning();
			}
		}
	}
}
