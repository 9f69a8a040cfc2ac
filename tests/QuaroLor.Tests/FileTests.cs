/*
 * Tests File against real files in a fresh temp folder, which is deleted with its contents on
 * Dispose. fetch returns the bytes or null, and getError tells FINE from OPEN, for a plain image,
 * empty, oversized and missing inputs, a zip with two entries, and a broken zip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using QuaroLor;
using SharpCompress.Common;
using SharpCompress.Writers;
using Xunit;

namespace QuaroLor.Tests
{
	public class FileTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public FileTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private string write(string name, byte[] data)
		{
			string path = Path.Combine(dir, name);
			System.IO.File.WriteAllBytes(path, data);
			return path;
		}

		[Fact]
		public void PlainRomComesBackWithBytesSizeNameAndPath()
		{
			// The bytes 0 to 255 repeat, so a shifted or cut read would not match.
			byte[] rom = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
			// The code splits paths on backslashes, as Windows writes them; here the backslash is
			// part of the file's name.
			string path = write("roms\\game.sms", rom);
			var file = new QuaroLor.File(path);

			Assert.Equal(rom, file.fetch());
			Assert.Equal(QuaroLor.File.Error.FINE, file.getError());
			Assert.Equal(3000u, file.getSize());
			Assert.Equal("game", file.getFilename());
			// getPath keeps everything up to and including the last backslash, here the temp
			// folder plus "roms\".
			Assert.Equal(path.Substring(0, path.Length - "game.sms".Length), file.getPath());
		}

		[Fact]
		public void EmptyOversizedAndMissingFilesEndInOpenError()
		{
			string[] paths = {
				write("empty.sms", new byte[0]),
				write("big.sms", new byte[QuaroLor.File.MAX_FILE_SIZE + 513]),
				Path.Combine(dir, "missing.sms"),
				Path.Combine(dir, "big.bz2")
			};
			// A bz2 that holds a tar reports the size of its oversized entry.
			using (FileStream bz2 = System.IO.File.Create(paths[3]))
			using (IWriter tar = WriterFactory.Open(bz2, ArchiveType.Tar, new WriterOptions(CompressionType.BZip2)))
				tar.Write("big.sms", new MemoryStream(new byte[QuaroLor.File.MAX_FILE_SIZE + 513]));
			// Whether the input is empty, over MAX_FILE_SIZE, absent, or an archive whose entry is
			// over, fetch must return null and report OPEN.
			foreach (string path in paths) {
				var file = new QuaroLor.File(path);
				Assert.Null(file.fetch());
				Assert.Equal(QuaroLor.File.Error.OPEN, file.getError());
			}
		}

		[Fact]
		public void ZipYieldsItsLargerEntryAndName()
		{
			string path = Path.Combine(dir, "games.zip");
			byte[] large = Enumerable.Range(0, 40000).Select(i => (byte)(i * 7)).ToArray();
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create)) {
				using (Stream s = zip.CreateEntry("small.sms").Open())
					s.Write(new byte[100], 0, 100);
				using (Stream s = zip.CreateEntry("large.sms").Open())
					s.Write(large, 0, large.Length);
			}
			// Of the two entries, the larger one is taken, and its name comes back without the
			// extension.
			var file = new QuaroLor.File(path);

			Assert.Equal(large, file.fetch());
			Assert.Equal(QuaroLor.File.Error.FINE, file.getError());
			Assert.Equal((uint)large.Length, file.getSize());
			Assert.Equal("large", file.getFilename());
		}

		[Fact]
		public void UnreadableArchiveEndsInOpenError()
		{
			// Five bytes behind a zip extension can't be read as an archive, but they must end in
			// OPEN instead of an exception.
			var file = new QuaroLor.File(write("broken.zip", new byte[] { 1, 2, 3, 4, 5 }));
			Assert.Null(file.fetch());
			Assert.Equal(QuaroLor.File.Error.OPEN, file.getError());
		}
	}
}
