// A small replacement for the SevenZipLib archive reader, which no registry serves. It holds only
// what File.openAndExtractArchive calls and hands the reading itself on to SharpCompress: zip, rar,
// 7z and tar through its archive classes; gz, tar.gz, tar.bz2 and arj through its readers; a plain
// bz2 stream through BZip2Stream. An archive that none of these reads throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;
using SharpCompress.Readers;

namespace SevenZipLib
{
	public class SevenZipArchive : IDisposable, IEnumerable<ArchiveEntry>
	{
		private readonly List<ArchiveEntry> entries = new List<ArchiveEntry>();
		private IArchive archive;

		public SevenZipArchive(string path)
		{
			ArchiveType? type;
			if (ArchiveFactory.IsArchive(path, out type, 81920) && type != ArchiveType.GZip) {
				// Random access: each entry is extracted only when asked for.
				archive = ArchiveFactory.Open(path, new ReaderOptions());
				foreach (IArchiveEntry entry in archive.Entries) {
					if (!entry.IsDirectory)
						entries.Add(new ArchiveEntry(entry.Key, (ulong)entry.Size, s => entry.WriteTo(s, null)));
				}
				return;
			}
			try {
				// Forward only: every entry is read as it passes, so it can still be extracted later and
				// its size is what was read.
				using (IReader reader = ReaderFactory.Open(path, new ReaderOptions())) {
					while (reader.MoveToNextEntry()) {
						if (reader.Entry.IsDirectory)
							continue;
						var data = new MemoryStream();
						reader.WriteEntryTo(data);
						// A gz that keeps no name of its own is named after the archive.
						string name = reader.Entry.Key ?? Path.GetFileNameWithoutExtension(path);
						entries.Add(new ArchiveEntry(name, (ulong)data.Length, s => data.WriteTo(s)));
					}
				}
			} catch (InvalidFormatException) {
				// A bz2 that holds no tar is one compressed stream with no name and no size of its own.
				using (FileStream file = System.IO.File.OpenRead(path)) {
					if (!BZip2Stream.IsBZip2(file))
						throw;
				}
				entries.Add(new ArchiveEntry(Path.GetFileNameWithoutExtension(path), 0, s => {
					using (var bz2 = new BZip2Stream(System.IO.File.OpenRead(path), CompressionMode.Decompress, true))
						bz2.CopyTo(s);
				}));
			}
		}

		public IEnumerator<ArchiveEntry> GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Dispose()
		{
			if (archive != null)
				archive.Dispose();
		}
	}

	public class ArchiveEntry
	{
		private readonly Action<Stream> extract;

		internal ArchiveEntry(string fileName, ulong size, Action<Stream> extract)
		{
			FileName = fileName;
			Size = size;
			this.extract = extract;
		}

		public string FileName { get; private set; }

		public ulong Size { get; private set; }

		public void Extract(Stream stream)
		{
			extract(stream);
		}
	}
}
