/*
 * Identifies a console ROM image and reads its header. Header keeps the image bytes. Its detect
 * method takes a system and fills in the type, index, chip flags, SRAM size, region and cart name,
 * which the getters then return. SNES images are scored at three candidate header positions and
 * checked for special carts and coprocessors. SMS images are matched by MD5 against known BIOS
 * hashes or classed by their bank-switch writes. Genesis images may be de-interleaved in place
 * before their header is read. EmuSettings keeps a static registry of per-system objects whose
 * change flags are set for every instance at once and cleared when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Threading;

namespace QuaroLor {
	/// <summary>
	/// Until detect runs, the getters return the constructor's defaults: no SRAM, USA and an empty
	/// name.
	/// </summary>
	public class Header {
		/// <summary>
		/// These offsets are added to the chosen SNES header index, so the checksum of a LoROM
		/// header sits at 0x7FC0 + 0x1E = 0x7FDE.
		/// </summary>
		public enum Header_Snes : int {
			CART_NAME = 0x00,
			MAKEUP = 0x15,
			ROM_TYPE = 0x16,
			ROM_SIZE = 0x17,
			SRAM_SIZE = 0x18,
			REGION = 0x19,
			LICENSE = 0x1A,
			VERSION = 0x1B,
			ICHECKSUM = 0x1C,
			CHECKSUM = 0x1E,
			RESETV = 0x3C
		}
		/// <summary>
		/// These offsets are added to Index.GENESIS_ROM, so the overseas name starts at 0x100 +
		/// 0x50 = 0x150.
		/// </summary>
		public enum Header_Genesis : int {
			CONSOLE_NAME = 0x00, //16 bytes, always "SEGA GENESIS    " or "SEGA MEGA DRIVE "
			COPYRIGHT_NOTICE = 0x10, //16 bytes, always "(C)T-999 YYYY.MMM"
			CART_NAME_ORIGIN = 0x20, //48 bytes, name for Japan/Asia release (or overseas release if CART_NAME_OVERSEAS is empty)
			CART_NAME_OVERSEAS = 0x50, //48 bytes, name for America/Europe release (can be empty)
			PRODUCT_TYPE = 0x80, //2 bytes, "AI" (automatically inserted text command), "GM" (standard product) or "OT" (others)
			PRODUCT_CODE = 0x82, //12 bytes, "MK-XXXX SSSS" where XXXX is the game number (assigned by Sega), and SSSS is the
			CHECKSUM = 0x8E, //16 bits, addition of all the word data in the ROM from address 000200h to the end of the ROM
			IO_SUPPORT = 0x90, //16 bytes, one byte for each supported peripheral
			ROM_CAPACITY = 0xA0, //ROM address range
			BACKUP_RAM = 0xA8, //4 bytes, up to 2 values, each 16 bits
			BACKUP_RAM_ADDRESS_RANGE = 0xB4, //8 bytes, up to 2 32-bit (MSB first) values, high then low
			MODEM_DATA = 0xBC, //2 bytes, "RA" (modem data is requested) or " " (none)
			UNKNOWN = 0xC8,
			COUNTRY = 0xF0  //3 bytes, 1 for each country (up to 16)
		}
		/// <summary>
		/// Absolute positions in the image where each header is looked for; the three SNES values
		/// are the candidates that hintForRomType scores.
		/// </summary>
		public enum Index : int {
			SNES_LOROM = 0x7FC0,
			SNES_HIROM = 0xFFC0,
			SNES_EXROM = 0x40FFC0,

			GENESIS_ROM = 0x100,

			SMS_ROM_GENERIC = 0x7FF0
		}
		/// <summary>
		/// The four SNES map values equal the mapper bytes that hintForRomType rewards at each
		/// index; the remaining members are plain identifiers.
		/// </summary>
		public enum Type : int {
			SNES_LOROM = 0x20,
			SNES_HIROM = 0x21,
			SNES_EXLOROM = 0x22,
			SNES_EXHIROM = 0x25,
			SNES_SPC7110ROM = 0,
			SNES_SUPERFXROM = 1,
			SNES_SA1ROM = 2,
			SNES_BSXROM = 3,
			SNES_BSXROM_BIOS = 4,
			SNES_BSCLOROM = 5,
			SNES_BSCHIROM = 6,
			SNES_STROM_BIOS = 7,
			SNES_STROM = 8,
			SNES_SUPER_GAMEBOY = 9,
			GENESIS_ROM = 10,
			SMS_ROM_GENERIC = 11,
			SMS_ROM_CODEMASTERS = 12,
			SMS_ROM_KOREAN = 13,
			SMS_BIOS = 14,
			SMS_ROM_KOREAN_8K = 15,
			SMS_ROM_NO_BANK_SWITCHING = 16
		};
		public enum Region : int {
			USA = 0,
			JAPAN = 1,
			EUROPE = 2
		}

		/// <summary>
		/// Because Chips is a struct, getChipState hands out a copy, and changes to that copy do
		/// not reach the Header.
		/// </summary>
		public struct Chips {
			public enum Dsp1Type : int {
				LOROM1MB,
				LOROM2MB,
				HIROM
			};
			public bool sfx,
					spc7110,
					spc7110rtc,
					dsp1,
					dsp2,
					dsp3,
					dsp4,
					st010,
					st011,
					st018,
					obc1,
					srtc,
					sdd1,
					sa1,
					c4;
			public Dsp1Type dsp1Type;

			public void reset() {
				dsp1Type = Dsp1Type.LOROM1MB;
				sfx = spc7110 = spc7110rtc = dsp1 = dsp2 = dsp3 = dsp4 = false;
				st010 = st011 = st018 = obc1 = srtc = sdd1 = sa1 = c4 = false;
			}
		};
		private Type type;
		private Index index;
		private Chips chips;
		private uint sramSize;
		private Region region;
		private string cartName;
		private uint size;
		/// <summary>
		/// The caller's array is kept by reference; the Genesis converters write reordered bytes
		/// back into it, so the caller sees the change.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Shared by all instances; keys are uppercase hex MD5 strings in the same form isSmsBios
		/// builds, and values are the region reported for that image.
		/// </summary>
		public static Dictionary<string, Region> bios = new Dictionary<string, Region>();
		public static Dictionary<string, Type> customRoms = new Dictionary<string, Type>();

		/// <summary>
		/// Fills the table only while it is empty, so each constructor can call it without adding
		/// duplicates.
		/// </summary>
		public static void setHashes() {
			//SMS
			//MD5: 24A519C53F67B00640D0048EF7089105
			if (bios.Count <= 0) {
				bios["24A519C53F67B00640D0048EF7089105"] = Region.JAPAN;
				bios["E49E63328C78FE3D24AE32BF903583E0"] = Region.JAPAN;
				bios["3153447D155FB8BFC66A4D1C41E399B9"] = Region.USA;
				bios["840481177270D5642A14CA71EE72844C"] = Region.USA;
				bios["02CBB2E348945C9AC41E37502A58CA76"] = Region.USA;
				bios["5CD8F62CD8786AF0226E6D2248279338"] = Region.USA;
				bios["08B81AA6BE18B92DAEF1B875DEECF824"] = Region.USA;
				bios["E8B26871629B938887757A64798DF6DC"] = Region.USA;
				bios["4187D96BEAF36385E681A3CF3BD1663D"] = Region.EUROPE;
			}
		}

		/// <summary>
		/// Every scan below bounds itself by size rather than by data.Length.
		/// </summary>
		public Header(uint size, byte[] data) {
			this.size = size;
			this.data = data;
			sramSize = 0;
			region = Region.USA;
			cartName = "";
			chips.reset();
			setHashes();
		}

		public Type getType() {
			return type;
		}

		public Chips getChipState() {
			return chips;
		}

		public uint getSramSize() {
			return sramSize;
		}

		public Region getRegion() {
			return region;
		}

		public void setRegion(Region region) {
			this.region = region;
		}

		public string getCartName() {
			return cartName;
		}

		public void setCartName(string name) {
			this.cartName = name;
		}

		/// <summary>
		/// Must run before the getters are meaningful; each branch sets type and region, and the
		/// SNES and Genesis branches also set name and SRAM size.
		/// </summary>
		public void detect(Cart._System unit) {
			switch (unit) {
				case Cart._System.SNES:
				// When no candidate header scores, the image is treated as plain LoROM and its
				// header is still read from 0x7FC0.
				if (!isSnes()) {
					index = Index.SNES_LOROM;
					type = Type.SNES_LOROM;
				}
				// readSnesHeader depends on chips.sfx, which detectChip inside isSnes has already
				// set.
				readSnesHeader();
				break;

				case Cart._System.SMS:
				setSmsType(data);
				readSmsHeader();
				break;
				
				case Cart._System.GENESIS:
				// An image that fails the check is tried first as 16 KB interleaved blocks, then
				// as a whole-file split; the result of the last attempt is ignored and the header
				// is read either way.
				if (!isGenesis(data) && !convertFromSmd()) {
					convertFromMd();
				}
				index = Index.GENESIS_ROM;
				type = Type.GENESIS_ROM;
				readGenesisHeader();
				break;
			}
		}

		/// <summary>
		/// Rebuilds an image whose first half holds the odd bytes and whose second half holds the
		/// even bytes. With size 8: data[0]→buffer[1], data[3]→buffer[7], data[4]→buffer[0],
		/// data[7]→buffer[6].
		/// </summary>
		private bool convertFromMd() {
			byte hi;
			uint offs = this.size / 2;
			byte[] buffer = new byte[size];

			for (uint i = 0; i < size; i++) {
				hi = data[i];
				if (i < offs) {
					buffer[(i * 2) + 1] = hi;
				} else {
					buffer[(i - offs) * 2] = hi;
				}
			}
			// data is overwritten only when the rebuilt image passes isGenesis; otherwise it is
			// left as it was.
			if (!isGenesis(buffer)) {
				buffer = null;
				return false;
			}
			Buffer.BlockCopy(buffer, 0, data, 0, (int)size);
			buffer = null;
			return true;
		}

		/// <summary>
		/// Uses the same split as convertFromMd but applies it to each 16 KB block separately: in
		/// block k, byte i &lt; 8192 goes to k*16384 + 2i + 1, and byte i ≥ 8192 goes to k*16384 +
		/// 2(i − 8192).
		/// </summary>
		private bool convertFromSmd() {
			byte originalValue;
			uint blockSize = 16384;
			uint offset = blockSize / 2;
			uint blockOffset = 0;

			//File size must be a multiple of 16KB (ie: never detected on 512 byte SNES headers)
			if (size % blockSize != 0) {
				return false;
			}

			byte[] buffer = new byte[size];
			//16KB blocks
			uint blocks = size / blockSize;
			for (uint k = 0; k < blocks; k++) {
				blockOffset = k * blockSize;

				//byte swap each 16KB block
				for (uint i = 0; i < blockSize; i++) {
					originalValue = data[blockOffset + i];
					if (i < offset) {
						buffer[blockOffset + (i * 2) + 1] = originalValue;
					} else {
						buffer[blockOffset + (i - offset) * 2] = originalValue;
					}
				}
			}
			if (!isGenesis(buffer)) {
				buffer = null;
				return false;
			}
			Buffer.BlockCopy(buffer, 0, data, 0, (int)size);
			buffer = null;
			return true;
		}

		/// <summary>
		/// Both tests must pass: the 16 bytes at 0x100 must contain SEGA, and the stored checksum
		/// must match.
		/// </summary>
		private bool isGenesis(byte[] buffer) {
			//Genesis ROM identifier
			byte[] name = new byte[16];
			Buffer.BlockCopy(buffer, (int)Index.GENESIS_ROM, name, 0, name.Count());
			string cart = Encoding.ASCII.GetString(name); // "SEGA GENESIS    " OR "SEGA MEGA DRIVE "

			//Calculate checksum
			int sum = 0;
			// Bytes from 0x200 are summed as big-endian words, with an even offset as the high
			// byte and the next odd one as the low byte; only the low 16 bits are kept, so the sum
			// is taken modulo 65536.
			for (uint i = 0x200; i < size; i++) {
				if (i % 2 == 0) {
					sum += buffer[i] * 256;
				} else {
					sum += buffer[i];
				}
			}
			sum = sum & 0xFFFF;
			// Bytes 398 and 399 are 0x18E and 0x18F, that is 0x100 + CHECKSUM, read high byte
			// first.
			ushort checksum = (ushort)((buffer[399] << 0) | (buffer[398] << 8)); //Checksum

			if ((checksum == sum) && (cart.IndexOf("SEGA") != -1)) {
				return true;
			}
			return false;
		}

		private void readGenesisHeader() {
			//Cart name - japanese
			byte[] tmp = new byte[48];
			Buffer.BlockCopy(data, (int)index + (int)Header_Genesis.CART_NAME_ORIGIN, tmp, 0, 48);
			string tname = Encoding.ASCII.GetString(tmp);
			tname = tname.Trim();
			tmp = null;

			//Cart name - overseas
			tmp = new byte[48];
			Buffer.BlockCopy(data, (int)index + (int)Header_Genesis.CART_NAME_OVERSEAS, tmp, 0, 48);
			string oname = Encoding.ASCII.GetString(tmp);
			oname = oname.Trim();

			cartName = (oname != ("") ? oname : tname); //Prefer overseas name, fall back to japanese name
			tmp = null;

			//SRAM capacity
			tmp = new byte[8];
			Buffer.BlockCopy(data, (int)index + (int)Header_Genesis.BACKUP_RAM_ADDRESS_RANGE, tmp, 0, 8);
			// The eight bytes are two 32-bit values stored high byte first; the first is taken as
			// the start and the second as the end.
			uint lo = ((uint)tmp[0] << 24) | ((uint)tmp[1] << 16) | ((uint)tmp[2] << 8) | (uint)tmp[3];
			uint hi = ((uint)tmp[4] << 24) | ((uint)tmp[5] << 16) | ((uint)tmp[6] << 8) | (uint)tmp[7];
			// The size is end − start + 2 and is set only when the end is larger; for example,
			// start 0x200001 and end 0x20FFFF give 0xFFFE + 2 = 65536. Otherwise sramSize keeps
			// its earlier value.
			if (hi > lo) {
				this.sramSize = hi - lo + 2;
			}
			tmp = null;

			//Region
			tmp = new byte[1];
			// Only the first country byte is read: J wins, then U, a blank or ?; any other
			// character gives EUROPE.
			Buffer.BlockCopy(data, (int)index + (int)Header_Genesis.COUNTRY, tmp, 0, 1);
			string tmpReg = Encoding.ASCII.GetString(tmp);
			tmpReg = tmpReg.Trim();
			int indJ = tmpReg.IndexOf('J');
			int indU = tmpReg.IndexOf('U');
			if (indJ != -1) {
				this.region = Region.JAPAN;
			} else if (indU != -1 || "" == tmpReg || "?" == tmpReg) {
				this.region = Region.USA;
			} else {
				this.region = Region.EUROPE;
			}
		}

		/// <summary>
		/// Hashes the entire image, so any extra header, padding or trailing byte prevents a match;
		/// on a match, the table's region is stored as a side effect.
		/// </summary>
		private bool isSmsBios() {
			//Get md5 sum and compare to known BIOS
			System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
			byte[] hash = md5.ComputeHash(data);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++) {
				sb.Append(hash[i].ToString("X2"));
			}
			string ourHash = sb.ToString();
			foreach (KeyValuePair<string, Region> entry in bios) {
				if (entry.Key == ourHash) { //Found BIOS
					region = entry.Value;
					return true;
				}
			}
			return false;
		}

		private void setSmsType(byte[] buffer) {
			if (isSmsBios()) {
				type = Type.SMS_BIOS;
				return;
			}

			// Each mapper candidate counts how often the code writes to an address that selects
			// it.
			Dictionary<Type, uint> scores = new Dictionary<Type,uint>();
			scores.Add(Type.SMS_ROM_GENERIC, 0);
			scores.Add(Type.SMS_ROM_CODEMASTERS, 0);
			scores.Add(Type.SMS_ROM_KOREAN, 0);
			scores.Add(Type.SMS_ROM_KOREAN_8K, 0);
			scores.Add(Type.SMS_ROM_NO_BANK_SWITCHING, 0);
		
			// Only the first 32 KB are scanned. Each 0x32 opcode takes its operand little-endian;
			// a recognised target skips the two operand bytes so they are not read as opcodes,
			// while an unrecognised one is stepped over byte by byte.
			for (uint i = 0; i < Math.Min(32768, size); i++) {
				// The operand is read only where it lies inside the image, so an opcode byte in the
				// last two bytes of a short image is not a write.
				if (buffer[i] == 0x32 && i + 2 < size) { //ld (nnnn),a
					uint value = ((uint)buffer[i + 2] << 8) | (uint)buffer[i + 1]; //LSB first
					if (value == 0xFFFF) {
						i = i + 2;
						++scores[Type.SMS_ROM_GENERIC];
						continue;
					}
					if (value == 0x8000) {
						i = i + 2;
						++scores[Type.SMS_ROM_CODEMASTERS];
						continue;
					}
					if (value == 0xA000) {
						i = i + 2;
						++scores[Type.SMS_ROM_KOREAN];
						continue;
					}
					if (value == 0x0001 || value == 0x0002 || value == 0x0003) {
						i = i + 2;
						++scores[Type.SMS_ROM_KOREAN_8K];
						continue;
					}
				}
			}

			//Not banked
			if (scores[Type.SMS_ROM_GENERIC] == 0
				&& scores[Type.SMS_ROM_CODEMASTERS] == 0
				&& scores[Type.SMS_ROM_KOREAN] == 0
				&& scores[Type.SMS_ROM_KOREAN_8K] == 0
				&& size <= 32768
			) {
				// The no-banking type scores 1 only when no bank write was seen at all and the
				// image fits in 32 KB.
				++scores[Type.SMS_ROM_NO_BANK_SWITCHING];
			}

			// The highest score is tried first.
			Dictionary<Type, uint> sortedScores = scores.OrderByDescending(entry => entry.Value)
				.ToDictionary(pair => pair.Key, pair => pair.Value);
			// GENERIC is kept unless another type beats its score by more than 2, or scores at all
			// while GENERIC has none. For example, GENERIC 1 and CODEMASTERS 4 picks CODEMASTERS
			// since 4 > 3, but GENERIC 3 and CODEMASTERS 4 stays GENERIC.
			type = Type.SMS_ROM_GENERIC;
			foreach (KeyValuePair<Type, uint> pair in sortedScores) {
				if (pair.Value > scores[Type.SMS_ROM_GENERIC] + 2 || pair.Value > 0 && scores[Type.SMS_ROM_GENERIC] == 0) {
					type = pair.Key;
					break;
				}
			}
		}

		/// <summary>
		/// Needs type from setSmsType. Every SMS image is given 8 KB of SRAM, and the region
		/// follows the detected mapper.
		/// </summary>
		private void readSmsHeader() {
			sramSize = 8192;
			switch (type) {
				case Type.SMS_ROM_KOREAN:
				case Type.SMS_ROM_KOREAN_8K:
				case Type.SMS_ROM_NO_BANK_SWITCHING: {
					region = Region.JAPAN;
					break;
				}
				case Type.SMS_ROM_CODEMASTERS: {
					region = Region.EUROPE;
					break;
				}
				case Type.SMS_BIOS: {
					//Region is set by BIOS detection
					break;
				}
				case Type.SMS_ROM_GENERIC:
				default: {
					region = Region.USA; //Fall back
					// Shorter images cannot hold the byte at 0x7FFF, so they stay USA.
					if (size < 32768) return;

					//Check for region header code to determine other regions
					byte[] lastByte = new byte[1];
					Buffer.BlockCopy(data, 32767, lastByte, 0, lastByte.Count());
					// The high nibble of the last header byte (0x7FF0 + 0xF) is read as the region
					// code; 3 selects JAPAN, and every other value keeps USA.
					if ((lastByte[0] >> 4) == 3) {
						region = Region.JAPAN;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Super Game Boy and Sufami Turbo images return true at once, without scoring or chip
		/// detection.
		/// </summary>
		private bool isSnes() {
			//Skip valid headers
			if (isSuperGameBoy()) {
				return true;
			}
			if (isSufamiTurbo()) {
				return true;
			}

			// Each candidate position is scored independently; a candidate too close to the image
			// end scores 0.
			int score_lo = hintForRomType(Index.SNES_LOROM);
			int score_hi = hintForRomType(Index.SNES_HIROM);
			int score_ex = hintForRomType(Index.SNES_EXROM);
			if (score_lo == 0 && score_hi == 0 && score_ex == 0) {
				//Unable to match any header traits
				return false;
			}
			// ExHiROM gets a 4-point bonus only if it already scored. Ties go to LoROM, then
			// HiROM: lo 10, hi 10 and ex 6→10 picks LoROM.
			if (score_ex > 0) {
				score_ex += 4;
			}
			if (score_lo >= score_hi && score_lo >= score_ex) {
				index = Index.SNES_LOROM;
				// A LoROM header in an image of at least 0x401000 bytes is taken as ExLoROM.
				if (size >= 0x401000) {
					type = Type.SNES_EXLOROM;
				} else {
					type = Type.SNES_LOROM;
				}
			} else if (score_hi >= score_ex) {
				index = Index.SNES_HIROM;
				type = Type.SNES_HIROM;
			} else {
				index = Index.SNES_EXROM;
				type = Type.SNES_EXHIROM;
			}

			//Check for BS-X Flash Cart
			if (checkBsxFlashCart()) {
				return true;
			}

			//Check for BS-X Connector
			checkBsxFlashCartConnector();

			detectChip();
			return true;
		}

		//SRAM should be read using getSramSize()
		//Now also handles setting cart name
		private void readSnesHeader() {
			// A header that would run past the image end yields no SRAM, USA and an empty name.
			if (size < (uint)((int)index + 64)) {
				this.sramSize = 0;
				this.region = Region.USA;
				this.cartName = "";
				return;
			}

			byte ramSizeID = data[(uint)index + (uint)Header_Snes.SRAM_SIZE];
			// The low three bits n give 1 KB << n; for example, 3 gives 8192 bytes and 0 gives
			// none.
			this.sramSize = (uint)((ramSizeID & 7) != 0 ? (1 << 10) << (ramSizeID & 7) : 0);
			if (this.chips.sfx) {
				//Guess SRAM size for FX chip based header
				sramSize = (uint)(1 << 10) << ((int)data[(int)this.index - 3] & 7);
				if (sramSize == 1024) {
					sramSize = 0;
				}
			}

			//Parse cart name
			byte[] tmp = new byte[21];
			Buffer.BlockCopy(data, (int)index, tmp, 0, 21);
			this.cartName = Encoding.ASCII.GetString(tmp);
			this.cartName = this.cartName.Trim();

			//Parse region from SNES header
			byte destCode = (byte)(data[(uint)index + (uint)Header_Snes.REGION] & 0x7F);
			// The destination byte without its top bit maps 2 to 12 to EUROPE and anything else to
			// USA; JAPAN is never set here.
			this.region = destCode < 2 || destCode > 12 ? Region.USA : Region.EUROPE;
		}

		/// <summary>
		/// Several rules can fire for one image; SPC7110, Super FX and SA-1 also replace the field
		/// type, which the local type variable shadows, hence this.type.
		/// </summary>
		private void detectChip() {
			byte mapper = data[(uint)index + (uint)Header_Snes.MAKEUP];		//Contains FastROM, ROM or MAP type
			byte type = data[(uint)index + (uint)Header_Snes.ROM_TYPE];		//Contains chip information
			byte license = data[(uint)index + (uint)Header_Snes.LICENSE];	//Cart developer

			if (mapper == 0x3A) {
				if (type == 0xF5 || type == 0xF9) {
					this.chips.spc7110 = true;
					if (type == 0xF9) {
						this.chips.spc7110rtc = true;
					}
					this.type = Type.SNES_SPC7110ROM;
				}
			}
			if (mapper == 0x20) {
				if (type == 0x13 || type == 0x14 || type == 0x15 || type == 0x1A) {
					this.chips.sfx = true;
					this.type = Type.SNES_SUPERFXROM;
				}
			}
			if (mapper == 0x20 || mapper == 0x21) {
				if (type == 0x03) {
					this.chips.dsp1 = true;
				}
			}
			if (mapper == 0x30 && type == 0x05) {
				if (license == 0xB2) {
					this.chips.dsp3 = true;
				} else {
					this.chips.dsp1 = true;
				}
			}
			if (mapper == 0x31) {
				if (type == 0x03 || type == 0x05) {
					this.chips.dsp1 = true;
				}
			}
			if (mapper == 0x20 && type == 0x05) {
				this.chips.dsp2 = true;
			}
			if (mapper == 0x30 && type == 0x03) {
				this.chips.dsp4 = true;
			}
			if (mapper == 0x30 && type == 0xF6) {
				// The same bytes choose between two chips by image size: more than 0x80000 bytes
				// means st010.
				if (this.size > 0x80000) {
					this.chips.st010 = true;
				} else {
					this.chips.st011 = true;
				}
			}
			if (mapper == 0x30 && type == 0xF5) {
				this.chips.st018 = true;
			}
			if (mapper == 0x35 && type == 0x55) {
				this.chips.srtc = true;
			}
			if (mapper == 0x30 && type == 0x25) {
				this.chips.obc1 = true;
			}
			if (mapper == 0x32) {
				if (type == 0x43 || type == 0x45) {
					this.chips.sdd1 = true;
				}
			}
			if (mapper == 0x23) {
				if (type == 0x34 || type == 0x35) {
					this.chips.sa1 = true;
					this.type=Type.SNES_SA1ROM;
				}
			}
			if (mapper == 0x20 && type == 0xF3) {
				this.chips.c4 = true;
			}
			if (this.chips.dsp1) {
				// Masking with 0x2F drops the FastROM bit, so 0x30 counts as 0x20 and 0x31 as
				// 0x21; a LoROM map up to 1 MiB is LOROM1MB, and a larger one is LOROM2MB.
				if ((mapper & 0x2F) == 0x20 && size <= 1048576) {
					this.chips.dsp1Type = Chips.Dsp1Type.LOROM1MB;
				} else if ((mapper & 0x2F) == 0x20) {
					this.chips.dsp1Type = Chips.Dsp1Type.LOROM2MB;
				} else if ((mapper & 0x2F) == 0x21) {
					this.chips.dsp1Type = Chips.Dsp1Type.HIROM;
				}
			}
		}

		private void checkBsxFlashCartConnector() {
			byte[] tmp = new byte[11];
			// Copies the 11 bytes from index − 14 to index − 4, just before the header.
			Buffer.BlockCopy(data, (int)index - 14, tmp, 0, tmp.Count());

			byte license = data[(int)index + (int)Header_Snes.LICENSE];

			bool valid = false;
			// Valid when byte 0 is Z, byte 3 is J, byte 1 is an uppercase letter or digit, and
			// either the license is 0x33 or bytes 4 and 10 are zero.
			if (tmp[0] == 'Z' && tmp[3] == 'J') {
				if ((tmp[1] >= 'A' && tmp[1] <= 'Z') || (tmp[1] >= '0' && tmp[1] <= '9')) {
					if (license == 0x33 || (tmp[4] == 0x00 && tmp[10] == 0x00)) {
						valid = true;
					}
				}
			}

			if (valid) {
				// This 21-character string is compared byte for byte with the name field; a match
				// marks the BIOS, and anything else a BS-X cart mapped by the chosen index.
				string ident = "Satellaview BS-X     ";
				byte[] a = data.Skip((int)index).Take(21).ToArray();
				byte[] b = Encoding.ASCII.GetBytes(ident);
				if (a.SequenceEqual<byte>(b)) {
					type = Type.SNES_BSXROM_BIOS;
				} else {
					type = index == Index.SNES_LOROM ? Type.SNES_BSCLOROM : Type.SNES_BSCHIROM;
				}
			}
		}

		private bool checkBsxFlashCart() {
			// Only bytes 19 to 26 are read, so 27 are copied and a header near the image end fits.
			byte[] tmp = new byte[27];
			Buffer.BlockCopy(data, (int)index, tmp, 0, tmp.Count());
			// Offsets 21 and 26 are the header's mapper and license bytes; only the values listed
			// below pass.
			if (tmp[19] != 0x00 && tmp[19] != 0xFF) return false; //fixed value
			if (tmp[20] != 0x00) return false; //fixed value
			switch (tmp[21]) {
				case 0x00: case 0x80: case 0x84: case 0x9C: case 0xBC: case 0xFC:
				break;
				default: return false; //invalid value
			}
			if (tmp[26] != 0x33 && tmp[26] != 0xFF) return false; //fixed value

			type = Type.SNES_BSXROM;
			return true;
		}

		/// <summary>
		/// Returns a non-negative score for a header at index; a higher score means more
		/// header-like traits.
		/// </summary>
		private byte hintForRomType(Index index) {
			sbyte score = 0;
			if (size < (uint)((int)index + 64)) {
				return 0;
			}

			ushort resetVector = (ushort)(data[(uint)index + (uint)Header_Snes.RESETV] | (data[(uint)index + (uint)Header_Snes.RESETV + 1] << 8));
			ushort checksum = (ushort)(data[(uint)index + (uint)Header_Snes.CHECKSUM] | (data[(uint)index + (uint)Header_Snes.CHECKSUM + 1] << 8));
			ushort complement = (ushort)(data[(uint)index + (uint)Header_Snes.ICHECKSUM] | (data[(uint)index + (uint)Header_Snes.ICHECKSUM + 1] << 8));
			// A reset vector below 0x8000 points outside the ROM window, so the candidate scores
			// 0.
			if (resetVector < 0x8000) {
				return 0;
			}
			// The vector's low 15 bits are placed in the 32 KB bank holding the header: LoROM
			// 0x7FC0 with vector 0x8000 reads offset 0, and HiROM 0xFFC0 with vector 0x8123 reads
			// 0x8123.
			byte resetOp = data[((uint)index & ~0x7FFFu) | (uint)(resetVector & 0x7FFF)];
			// Clearing bit 0x10 removes the FastROM flag, so 0x30 compares as 0x20.
			byte mapper = (byte)(data[(uint)index + (uint)Header_Snes.MAKEUP] & ~0x10);

			if (resetOp == 0x78 || resetOp == 0x18 || resetOp == 0x38 || resetOp == 0x9C || resetOp == 0x4C || resetOp == 0x5C) { //sei,clc,sec,stz $nnnn,clc;jml $nnnnnn
				score += 8;
			}
			if (resetOp == 0xC2 || resetOp == 0xE2 || resetOp == 0xAD || resetOp == 0xAE || resetOp == 0xAC || resetOp == 0xAF || resetOp == 0xA9 || resetOp == 0xA2 || resetOp == 0xA0 || resetOp == 0x20 || resetOp == 0x22) { //rep #$nn,sep #$nn,lda #$nnnn,ldx #$nnnn,ldy #$nnnn,jsr $nnnn,jsl $nnnnnn
				score += 4;
			}
			if (resetOp == 0x40 || resetOp == 0x60 || resetOp == 0x6B || resetOp == 0xCD || resetOp == 0xEC || resetOp == 0xCC) { //rti,rts,rtl,cmp $nnnn,cpx $nnnn,cpy $nnnn
				score -= 4;
			}
			if (resetOp == 0x00 || resetOp == 0x02 || resetOp == 0xDB || resetOp == 0x42 || resetOp == 0xFF) { //brk #$nn,cop #$nn,stp,wdm,sbc $nnnnnn,rst $nnnnnn
				score -= 8;
			}
			// A checksum and complement that add up to 0xFFFF, such as 0x1234 + 0xEDCB, add 4; the
			// sum is computed in int, so it cannot wrap.
			if (checksum + complement == 0xFFFF && checksum != 0x0000 && complement != 0x000) {
				score += 4; //Good chance for header
			}

			if (index == Index.SNES_LOROM && mapper == 0x20) {
				score += 2; //0x20 is usually LoROM
			}
			if (index == Index.SNES_HIROM && mapper == 0x21) {
				score += 2; //0x21 is usually HiROM
			}
			if (index == Index.SNES_LOROM && mapper == 0x22) {
				score += 2; //0x22 is usually ExLoROM
			}
			if (index == Index.SNES_EXROM && mapper == 0x25) {
				score += 2; //0x25 is usually ExHiROM
			}
			if (data[(uint)index + (uint)Header_Snes.LICENSE] == 0x33) {
				score += 2; //Cart supports newer header format
			}

			// ROM_TYPE + 1 is the ROM size byte and SRAM_SIZE + 1 is the destination byte; each
			// value in range adds 1.
			if (data[(uint)index + (uint)Header_Snes.ROM_TYPE] < 8) {
				score++;
			}
			if (data[(uint)index + (uint)Header_Snes.ROM_TYPE + 1] < 14) {
				score++;
			}
			if (data[(uint)index + (uint)Header_Snes.SRAM_SIZE] < 8) {
				score++;
			}
			if (data[(uint)index + (uint)Header_Snes.SRAM_SIZE + 1] < 14) {
				score++;
			}
			// Negative totals are clamped to 0, which isSnes treats as no match.
			return (byte)(score >= 0 ? score : 0);
		}

		//Sufami Turbo contains header header
		private bool isSufamiTurbo() {
			string carts = "BANDAI SFC-ADX";
			string banks = "SFC-ADX BACKUP";
			// The first 14 bytes must equal the first string; bytes 16 to 29 then select the BIOS
			// type when they equal the second.
			byte[] tmp = data.Take(14).ToArray();
			byte[] tmpCarts = Encoding.ASCII.GetBytes(carts);
			if (!tmp.SequenceEqual<byte>(tmpCarts)) {
				return false;
			}
			byte[] tmp2 = data.Skip(16).Take(14).ToArray();
			byte[] tmpBanks = Encoding.ASCII.GetBytes(banks);
			if (tmp2.SequenceEqual<byte>(tmpBanks)) {
				type = Type.SNES_STROM_BIOS;
			} else {
				type = Type.SNES_STROM;
			}
			return true;
		}

		//Super GameBoy contains header header
		private bool isSuperGameBoy() {
			// Images of at least 320 bytes are checked for eight fixed bytes at 0x104 to 0x10B.
			if (this.size >= 320) {
				if (data[0x104] == 0xCE && data[0x105] == 0xED && data[0x106] == 0x66 && data[0x107] == 0x66 && data[0x108] == 0xCC && data[0x109] == 0x0D && data[0x10A] == 0x00 && data[0x10B] == 0x0B) {
					this.type = Type.SNES_SUPER_GAMEBOY;
					return true;
				}
			}
			return false;
		}
	};

	/// <summary>
	/// Holds one set of change flags per system, and every instance registers itself in a static
	/// list that the static update methods walk.
	/// </summary>
	public class EmuSettings {
		private bool resolutionUpdated, audioUpdated, swFilterUpdated, hwFilterUpdated, FpsCounterUpdated, ScanlineUpdated;
		private Config cfg;
		private Cart._System ident;
		/// <summary>
		/// The first constructor creates the list; the shown code only adds to it, so each
		/// constructed instance stays registered.
		/// </summary>
		private static List<EmuSettings> list;

		//Begin EmuSettings
		public EmuSettings(Config cfg, Cart._System ident) {
			if (list == null) {
				list = new List<EmuSettings>();
			}
			list.Add(this);

			this.ident = ident;
			this.cfg = cfg;
			// All flags start set, so the first query of each one reports a change.
			resolutionUpdated = swFilterUpdated = hwFilterUpdated = audioUpdated = FpsCounterUpdated = ScanlineUpdated = true;
		}

		/// <summary>
		/// Returns the first registered instance for ident, or null if none matches; a later
		/// duplicate is never returned.
		/// </summary>
		public static EmuSettings getSettingByIdent(Cart._System ident) {
			foreach (EmuSettings setting in list) {
				if (setting.ident == ident) return setting;
			}
			return null;
		}

		/// <summary>
		/// Each static update method marks one setting as changed on every registered instance and
		/// does nothing before the first instance is constructed.
		/// </summary>
		public static void updateResolutions() {
			if (list == null) {
				return;
			}
			foreach (EmuSettings setting in list) {
				setting.updateResolution();
			}
		}

		public static void updateScanlines() {
			if (list == null) {
				return;
			}
			foreach (EmuSettings setting in list) {
				setting.updateScanline();
			}
		}

		public static void updateFpsCounters() {
			if (list == null) {
				return;
			}
			foreach (EmuSettings setting in list) {
				setting.updateFpsCounter();
			}
		}

		public static void updateAudios() {
			if (list == null) {
				return;
			}
			foreach (EmuSettings setting in list) {
				setting.updateAudio();
			}
		}

		public static void updateSwFilters() {
			if (list == null) {
				return;
			}
			foreach (EmuSettings setting in list) {
				setting.updateSwFilter();
			}
		}

		public static void updateHwFilters() {
			if (list == null) {
				return;
			}
			foreach (EmuSettings setting in list) {
				setting.updateHwFilter();
			}
		}

		public void updateScanline() {
			this.ScanlineUpdated = true;
		}

		public void updateAudio() {
			this.audioUpdated = true;
		}

		public void updateResolution() {
			this.resolutionUpdated = true;
		}

		public void updateSwFilter() {
			this.swFilterUpdated = true;
		}

		public void updateHwFilter() {
			this.hwFilterUpdated = true;
		}

		public void updateFpsCounter() {
			this.FpsCounterUpdated = true;
		}

		/// <summary>
		/// Each is*Updated call returns its flag and clears it, so a change is reported once to
		/// whoever asks first; later calls return false until the flag is set again.
		/// </summary>
		public bool isScanlineUpdated() {
			bool val = this.ScanlineUpdated;
			this.ScanlineUpdated = false;
			return val;
		}

		public bool isFpsCounterUpdated() {
			bool val = this.FpsCounterUpdated;
			this.FpsCounterUpdated = false;
			return val;
		}

		public bool isAudioUpdated() {
			bool val = this.audioUpdated;
			this.audioUpdated = false;
			return val;
		}

		public bool isResolutionUpdated() {
			bool val = this.resolutionUpdated;
			this.resolutionUpdated = false;
			return val;
		}

		public bool isSwFilterUpdated() {
			bool val = this.swFilterUpdated;
			this.swFilterUpdated = false;
			return val;
		}

		public bool isHwFilterUpdated() {
			bool val = this.hwFilterUpdated;
			this.hwFilterUpdated = false;
			return val;
		}

	};
} //namespace QuaroLor
