/*
 * Tests Recent built from ten Settings slots: empty slots are skipped, add puts the newest first
 * and drops the tenth, an entry already listed is refused, and clear leaves ten empty strings.
 */
using System.Linq;
using QuaroLor;
using Xunit;

namespace QuaroLor.Tests
{
	public class RecentTests
	{
		private static Recent recentOf(params string[] stored)
		{
			// Slots beyond the given values are filled with empty strings, so every Recent gets
			// ten.
			return new Recent(Enumerable.Range(0, 10)
				.Select(i => new Settings("recent" + i, "recently loaded roms", i < stored.Length ? stored[i] : ""))
				.ToArray());
		}

		[Fact]
		public void BuiltFromTheStoredSlotsWithoutTheEmptyOnes()
		{
			Recent recent = recentOf("sms | a.sms", "", "sms | b.sms");
			Assert.Equal(new[] { "sms | a.sms", "sms | b.sms", "", "", "", "", "", "", "", "" }, recent.getList());
		}

		[Fact]
		public void AddPutsTheNewestFirstAndDropsTheOldestPastTen()
		{
			Recent recent = recentOf(Enumerable.Range(0, 10).Select(i => "sms | " + i).ToArray());
			Assert.True(recent.add("sms | new"));
			string[] list = recent.getList();
			Assert.Equal(10, list.Length);
			Assert.Equal("sms | new", list[0]);
			Assert.Equal("sms | 0", list[1]);
			// Every old entry moves down one place, and "sms | 9" falls off the end.
			Assert.Equal("sms | 8", list[9]);
		}

		[Fact]
		public void APathAlreadyListedIsRefused()
		{
			Recent recent = recentOf("sms | a.sms", "sms | b.sms");
			Assert.False(recent.add("sms | b.sms"));
			Assert.Equal(new[] { "sms | a.sms", "sms | b.sms" }, recent.getList().Take(2));
		}

		[Fact]
		public void ClearEmptiesEverySlot()
		{
			Recent recent = recentOf("sms | a.sms", "sms | b.sms");
			recent.clear();
			Assert.All(recent.getList(), entry => Assert.Equal("", entry));
			Assert.Equal(10, recent.getList().Length);
		}
	}
}
