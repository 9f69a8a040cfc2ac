/*
 * Loads a file's bytes into memory, either straight from disk or by extracting a single entry from
 * an archive through SevenZipLib. The kind of file is decided once from the path's extension.
 * fetch sends archive kinds to openAndExtractArchive and all others to open followed by read. Each
 * path sets the shared size and error fields, so a null result should be followed by getError.
 * Both paths reject empty content and content larger than MAX_FILE_SIZE plus 512 bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace QuaroLor
{
	class File
	{
		public enum Error {
			OPEN,
			FINE,
			EXTRACTOR_DLL,
			TAR_GZ
		}
		/// <summary>
		/// 8 MiB (8 × 1024 × 1024). The checks allow 512 bytes beyond it.
		/// </summary>
		public const long MAX_FILE_SIZE = 8388608;
		private FileStream fs;
		private string path = "";
		private string uc_name = "";
		private Error error = Error.FINE;
		private UInt64 size = 0;
		private Type type;
		public enum Type {
			NORMAL,
			TAR_GZ,
			ZIP,
			RAR,
			_7Z,
			GZ,
			TAR,
			BZ2,
			ARJ
		}
		public File(string path) {
			this.path = path;
			this.type = this.getFileType();
		}
		public UInt32 getSize() {
			return (UInt32)this.size;
		}
		public Error getError() {
			return this.error;
		}
		/// <summary>
		/// Drops everything up to the last backslash and from the last dot on, so
		/// "C:\roms\game.bin" gives "game". After an archive extraction, the name is taken from the
		/// chosen entry instead of the path.
		/// </summary>
		public string getFilename() {
			if(this.uc_name.Length == 0)
				this.uc_name = this.path;
			int i = this.uc_name.LastIndexOf("\\");
			if(i != -1)
				this.uc_name = this.uc_name.Substring(i + 1);
			i = this.uc_name.LastIndexOf(".");
			if(i != -1)
				this.uc_name = this.uc_name.Substring(0, i);
			return this.uc_name;
		}
		/// <summary>
		/// Keeps the trailing backslash, so "C:\roms\game.bin" gives "C:\roms\". A path with no
		/// backslash is returned whole.
		/// </summary>
		public string getPath() {
			int i = this.path.LastIndexOf("\\");
			if(i == -1)
				return this.path;
			return this.path.Substring(0, i + 1);
		}
		public byte[] fetch() {
			if (
				this.type == Type.TAR_GZ ||
				this.type == Type.ZIP ||
				this.type == Type.RAR ||
				this.type == Type._7Z ||
				this.type == Type.GZ ||
				this.type == Type.TAR ||
				this.type == Type.BZ2 ||
				this.type == Type.ARJ
				) {
				byte[] data = this.openAndExtractArchive();
				if(this.error != Error.FINE)
					return null;
				return data;
			}
			this.error = this.open();
			if(this.error != Error.FINE)
				return null;
			return this.read();
		}
		/// <summary>
		/// From the entries within the size limit, keeps the largest one, along with its size and
		/// name, then extracts it into memory.
		/// </summary>
		private byte[] openAndExtractArchive() {
			this.size = 0;
			SevenZipLib.ArchiveEntry aechiveEntry = null;
			MemoryStream memoryStream;
			try {
				using(SevenZipLib.SevenZipArchive archive = new SevenZipLib.SevenZipArchive(this.path)) {
					foreach (SevenZipLib.ArchiveEntry entry in archive) {
						// BZ2 takes every entry within the limit, so the last one wins; one that
						// reports no size is measured by the size check after extraction.
						if((this.type == Type.BZ2 || entry.Size > this.size) && entry.Size <= MAX_FILE_SIZE + 512) {
							aechiveEntry = entry;
							this.size = entry.Size;
							this.uc_name = entry.FileName;
						}
					}
					// An empty archive, or one whose entries are all over the limit, falls into
					// the general catch and reports OPEN.
					if(aechiveEntry == null)
						throw new Exception();
					memoryStream = new MemoryStream();
					aechiveEntry.Extract(memoryStream);
					if(this.size == 0) {
						this.size = (UInt64)memoryStream.Length;
						if(this.size == 0 || this.size > MAX_FILE_SIZE + 512)
							throw new Exception();
					}
				}
			}
			catch (System.ComponentModel.Win32Exception ) {
				this.error = File.Error.EXTRACTOR_DLL;
				return null;
			}
			catch {
				this.error = File.Error.OPEN;
				return null;
			}
			this.error = File.Error.FINE;
			return memoryStream.ToArray();
		}
		/// <summary>
		/// If the file cannot be created, the method returns quietly without reporting it. Once the
		/// file is open, finally closes it even if Write throws.
		/// </summary>
		public void write(string path, byte[] data, uint size) {
			try {
				this.fs = new FileStream(path, FileMode.Create, FileAccess.Write);
			}
			catch {
				return;
			}
			try {
				this.fs.Write(data, 0, (int)size);
			}
			finally {
				this.fs.Close();
			}
		}
		/// <summary>
		/// On success the stream is left open for read, which closes it, so open must come before
		/// read.
		/// </summary>
		private Error open() {
			try {
				this.fs = new FileStream(this.path, FileMode.Open, FileAccess.Read);
			}
			catch {
				return Error.OPEN;
			}
			this.size = (UInt32)this.fs.Length;
			if(this.size == 0 || this.size > MAX_FILE_SIZE + 512) {
				this.fs.Close();
				return Error.OPEN;
			}
			return Error.FINE;
		}
		/// <summary>
		/// Reads the whole length in one Read call and closes the stream whether or not the read
		/// fails.
		/// </summary>
		private byte[] read() {
			byte[] data = new byte[this.size];
			try {
				this.fs.Read(data, 0, (int)this.size);
			}
			catch {
				this.error = File.Error.OPEN;
				data = null;
			}
			this.fs.Close();
			return data;
		}
		/// <summary>
		/// Each pattern needs at least one character before the extension. "x.tar.gz" matches both
		/// the TAR_GZ and GZ patterns; TAR_GZ replaces any earlier match, and otherwise the first
		/// match is kept, so the result is TAR_GZ whatever the enumeration order.
		/// </summary>
		private Type getFileType() {
			string lower_case_path = this.path.ToLower();
			Type type = Type.NORMAL;
			Dictionary<string, Type> dict = new Dictionary<string, Type>();
			dict[@".+\.tar\.gz$"] = Type.TAR_GZ;
			dict[@".+\.tgz$"] = Type.TAR_GZ;
			dict[@".+\.tar$"] = Type.TAR;
			dict[@".+\.gz$"] = Type.GZ;
			dict[@".+\.zip$"] = Type.ZIP;
			dict[@".+\.rar$"] = Type.RAR;
			dict[@".+\.7z$"] = Type._7Z;
			dict[@".+\.bz2$"] = Type.BZ2;
			dict[@".+\.arj$"] = Type.ARJ;
			
			Regex r;
			foreach(KeyValuePair<string, Type > p in dict) {
				r = new Regex(p.Key);
				if(r.IsMatch(lower_case_path, 0)) {
					if(type == Type.NORMAL || p.Value == Type.TAR_GZ)
						type = p.Value;
				}
			}
			return type;
		}
		/// <summary>
		/// Returns true when the directory already exists or was just created, and false when
		/// creation throws or does not take effect.
		/// </summary>
		public static bool generateDir(string _path) {
			if(!System.IO.Directory.Exists(_path)) {
				try {
					System.IO.Directory.CreateDirectory(_path);
					if(System.IO.Directory.Exists(_path))
						return true;
					else
						return false;
				}
				catch {
					return false;
				}
			}
			else
				return true;
		}
	}
}
