/*
 * Tests the change flags of EmuSettings: a new instance reports every kind once, and a static
 * update sets one kind on every instance without touching the others.
 */
using System;
using QuaroLor;
using Xunit;

namespace QuaroLor.Tests
{
	public class EmuSettingsTests
	{
		// Each kind of change: the static call that marks it on every instance, and the check that
		// App.updateSettings reads.
		private static readonly (Action update, Func<EmuSettings, bool> read)[] kinds = {
			(EmuSettings.updateResolutions, s => s.isResolutionUpdated()),
			(EmuSettings.updateScanlines, s => s.isScanlineUpdated()),
			(EmuSettings.updateSwFilters, s => s.isSwFilterUpdated()),
			(EmuSettings.updateHwFilters, s => s.isHwFilterUpdated()),
			(EmuSettings.updateAudios, s => s.isAudioUpdated()),
			(EmuSettings.updateFpsCounters, s => s.isFpsCounterUpdated())
		};

		[Fact]
		public void ANewOneReportsEachKindOnce()
		{
			var settings = new EmuSettings(null, Cart._System.SMS);
			foreach (var kind in kinds) {
				Assert.True(kind.read(settings));
				// Reading a flag clears it, so the second read is false.
				Assert.False(kind.read(settings));
			}
		}

		[Fact]
		public void AnUpdateMarksEveryInstanceUntilItIsRead()
		{
			var sms = new EmuSettings(null, Cart._System.SMS);
			var snes = new EmuSettings(null, Cart._System.SNES);
			foreach (var kind in kinds) {
				// Clear the flags each new instance starts with, so only the updates below show.
				kind.read(sms);
				kind.read(snes);
			}
			for (int i = 0; i < kinds.Length; i++) {
				kinds[i].update();
				for (int j = 0; j < kinds.Length; j++) {
					// Only kind i reads true here, and since each read clears it, the next pass
					// starts with every flag false.
					Assert.Equal(i == j, kinds[j].read(sms));
					Assert.Equal(i == j, kinds[j].read(snes));
				}
			}
		}
	}
}
