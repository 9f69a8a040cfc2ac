    /*
     * Loads console image files into Memory buffers for the main image, save RAM, clock data and
     * two extra slots, and writes non-empty save buffers back to disk when unloading. load() reads
     * the chosen file into rom through loadFile, which strips a 512-byte copier header, pads to
     * whole kilobytes and detects a Header; the detected type then picks the loader. BIOS and
     * add-on types open a loader window and return false, so loadSufamiTurbo or loadBsxSlotted
     * finish later using the gcart state left by that earlier load. Each finishing path sets
     * loaded and calls app.completeLoad; unload unpins every buffer, saves them under names kept
     * in gcart and clears loaded.
     */
    using System;
    using System.Collections.Generic;
    using System.Linq;

    namespace QuaroLor
    {
        public class Cart
        {
            private Config cfg;
            private Language lang;
            private App app;

            /// <summary>
            /// Describes one loaded image: name and directory of the main file and of each slot,
            /// the display and save name, the detected header, and the message from a failed
            /// loadFile. Because it is a struct, loadFile fills it through ref, and loaders use
            /// local copies for slot files so the main gcart is left as it was.
            /// </summary>
            private struct Gcart 
            {
                public string path;
                public string fn;
                public string slotApath;
                public string slotAfn;
                public string slotBpath;
                public string slotBfn;
                /// <summary>
                /// Name set at the end of every finishing loader; the Sufami Turbo, BS-X and SMS
                /// loaders also write a name into the header, which getName later returns.
                /// </summary>
                public string uniqueFn;
                public Header header;
                public string error;
            };

            /// <summary>
            /// State of the most recent main image; load and testFile both overwrite it, and the
            /// slot loaders read its fn, path and header.
            /// </summary>
            private Gcart gcart;

            /// <summary>
            /// Marked volatile, so each read through isLoaded fetches the current value rather than
            /// a cached copy.
            /// </summary>
            private volatile bool loaded;

            private Memory rom;
            private Memory sram;
            /// <summary>
            /// Mapped to 20 bytes only when the header reports an SRTC or SPC7110 clock; otherwise
            /// it stays unmapped and unload skips it.
            /// </summary>
            private Memory rtc;

            // Sufami Turbo carts
            private Memory slotArom;
            private Memory slotAsram;
            private Memory slotBrom;
            private Memory slotBsram;

            private String loadedFile;

            // Hardware identifier
            public enum _System : int { SNES, GENESIS, SMS };
            /// <summary>
            /// Set by load and testFile before any file is read, because loadFile passes it to
            /// Header.detect and getSramPath uses it to choose the save directory.
            /// </summary>
            private _System unit;

        #region Constructor
            /// <summary>
            /// Creates every buffer up front so the getters never hand out a missing object; the
            /// loaders later call map on these same objects to give them data.
            /// </summary>
            public Cart(App app, Config cfg, Language lang)
            {
                this.app = app;
                this.cfg = cfg;
                this.lang = lang;

                this.rom = new Memory();

                this.sram = new Memory();
                this.rtc = new Memory();

                // Sufami Turbo carts
                this.slotArom = new Memory();
                this.slotAsram = new Memory();

                this.slotBrom = new Memory();
                this.slotBsram = new Memory();

                this.gcart = new Gcart();
            }
        #endregion

        #region Memory
            /// <summary>
            /// Returns the live object; the loaders remap it in place instead of replacing it, so a
            /// reference taken here still sees data from later loads.
            /// </summary>
            public Memory getMemoryRom()
            {
                return this.rom;
            }

            public Memory getMemorySram()
            {
                return this.sram;
            }

            public Memory getMemoryRtc()
            {
                return this.rtc;
            }

            public Memory getMemorySlotArom(){ return slotArom; }
            public Memory getMemorySlotAsram(){ return slotAsram; }

            public Memory getMemorySlotBrom(){ return slotBrom; }
            public Memory getMemorySlotBsram(){ return slotBsram; }
        #endregion

        #region Fetch Header Data
            // Used as the window title bar
            public string getName()
            {
                return this.gcart.header.getCartName();
            }

            public Header.Type getType()
            {
                return this.gcart.header.getType();
            }

            public _System getSystem()
            {
                return this.unit;
            }

            public Header.Region getRegion()
            {
                return this.gcart.header.getRegion();
            }
        #endregion

            public Boolean isLoaded()
            {
                return this.loaded;
            }

            /// <summary>
            /// video_region 0 means use the region from the header; 1, 2 and 3 force USA, JAPAN and
            /// EUROPE. Any other stored value, such as 7, falls through to the header region.
            /// </summary>
            public Header.Region getCfgRegion()
            {
                switch (this.cfg.get<int>("video_region")) 
                {
                    case 0: 
                        return this.getRegion();
                    case 1: 
                        return Header.Region.USA;
                    case 2: 
                        return Header.Region.JAPAN;
                    case 3: 
                        return Header.Region.EUROPE;
                }

                return this.getRegion();
            }

        #region Load Cart
            // Attempt to load a file, return true if file support 
            public Boolean load(String fn, _System unit)
            {
                // Must come before loadFile, which passes unit to Header.detect.
                this.unit = unit;
                this.loadedFile = fn;

                if (this.loadFile(fn, this.rom, ref this.gcart) == false)
                {
                    // loadFile has already written the message into gcart.error.
                    this.app.showError(this.gcart.error);
                    return false;
                }

                switch (this.gcart.header.getType())
                {
                    // Sufami Turbo (BIOS)
                    case Header.Type.SNES_STROM_BIOS:
                        // Remembers this BIOS in the config and opens the loader with no cart;
                        // false because nothing is ready to run yet.
                        this.cfg.set<String>("path_sufami_turbo_bios", fn);
                        this.app.openLoaderGui("", LoaderWindow.Type.SUFAMI_TURBO);
                        return false;

                    // Sufami Turbo (Cart series)
                    case Header.Type.SNES_STROM:
                        // Need to load Sufami Turbo bios before loading this type
                        if (this.loadFile(this.cfg.get<String>("path_sufami_turbo_bios"), this.rom, ref this.gcart) == false)
                        {
                            this.app.showError(this.lang.get("error_st_bios") + "\n\n" + this.gcart.error);
                            return false;
                        }

                        // BIOS load failed
                        if (this.gcart.header.getType() != Header.Type.SNES_STROM_BIOS)
                        {
                            this.app.showError(this.lang.get("error_st_bios"));
                            return false;
                        }

                        // Open another dialog to allow user to attempt to load a cart for this console
                        this.app.openLoaderGui(fn, LoaderWindow.Type.SUFAMI_TURBO);
                        return false;

                    case Header.Type.SNES_BSXROM_BIOS:
                        this.cfg.set<String>("path_bsx_bios", fn);
                        this.app.openLoaderGui("", LoaderWindow.Type.BSX);
                        return false;

                    case Header.Type.SNES_BSXROM:
                        // Same pattern as the Sufami Turbo case: the stored BS-X BIOS replaces the
                        // file just read in rom and gcart, and the original file is then loaded
                        // into slot A by loadBsx.
                        if (this.loadFile(this.cfg.get<String>("path_bsx_bios"), this.rom, ref this.gcart) == false)
                        {
                            this.app.showError(this.lang.get("error_bsx_bios") + "\n\n" + this.gcart.error);
                            return false;
                        }

                        if (this.gcart.header.getType() != Header.Type.SNES_BSXROM_BIOS)
                        {
                            this.app.showError(this.lang.get("error_bsx_bios"));
                            return false;
                        }

                        return this.loadBsx(fn);

                    // BS Memory data packs
                    case Header.Type.SNES_BSCLOROM: case Header.Type.SNES_BSCHIROM:
                        // Data packs need a base image chosen in the loader window, so loading
                        // stops here.
                        this.app.openLoaderGui("", LoaderWindow.Type.BSX_SLOTTED);
                        return false;

                    case Header.Type.SMS_ROM_GENERIC: case Header.Type.SMS_ROM_CODEMASTERS:
                    case Header.Type.SMS_ROM_KOREAN: case Header.Type.SMS_BIOS:
                    case Header.Type.SMS_ROM_KOREAN_8K: case Header.Type.SMS_ROM_NO_BANK_SWITCHING:
                        this.loadSms();
                        break;

                    // Every type not listed above, SNES or not, finishes through loadSnes.
                    default:
                        this.loadSnes();
                        break;
                }

                // True only for the SMS and default paths, which have finished loading here.
                return true;
            }        

            /// <summary>
            /// Expects gcart to already hold the Sufami Turbo BIOS. Each non-empty slot gets its
            /// image in its own rom buffer and a fresh 128 KB save buffer filled from "&lt;slot
            /// file name&gt;.srm". A failure in slot B after slot A succeeded returns with slot A
            /// still mapped and loaded left unchanged.
            /// </summary>
            public void loadSufamiTurbo(String slota, String slotb)
            {
                Gcart tmpA = new Gcart();
                Gcart tmpB = new Gcart();

                if (slota != "")
                {
                    if (this.loadFile(slota, this.slotArom, ref tmpA) == false)
                    {
                        this.app.showError("Slot A: " + tmpA.error);
                        return;
                    }

                    if (tmpA.header.getType() != Header.Type.SNES_STROM)
                    {
                        this.app.showError("Slot A: " + this.lang.get("error_st_rom"));
                        return;
                    }

                    this.slotAsram.map(new byte[131072], 131072);
                    this.loadMemory(tmpA.fn, "srm", this.slotAsram);

                    this.gcart.slotAfn = tmpA.fn;
                    this.gcart.slotApath = tmpA.path;
                }

                if (slotb != "")
                {
                    if (this.loadFile(slotb, this.slotBrom, ref tmpB) == false)
                    {
                        this.app.showError("Slot B: " + tmpB.error);
                        return;
                    }

                    if (tmpB.header.getType() != Header.Type.SNES_STROM)
                    {
                        this.app.showError("Slot B: " + this.lang.get("error_st_rom"));
                        return;
                    }

                    this.slotBsram.map(new byte[131072], 131072);
                    this.loadMemory(tmpB.fn, "srm", this.slotBsram);

                    this.gcart.slotBfn = tmpB.fn;
                    this.gcart.slotBpath = tmpB.path;
                }

                // Example: slot A "alpha" and slot B "beta" give "alpha + beta"; only B gives
                // "beta"; no slots gives the BIOS file name.
                if (slota == "" && slotb == "")
                {
                    this.gcart.uniqueFn = this.gcart.fn;
                }

                else if (slota == "")
                {
                    this.gcart.uniqueFn = this.gcart.slotBfn;
                }

                else if (slotb == "")
                {
                    this.gcart.uniqueFn = this.gcart.slotAfn;
                }

                else
                    this.gcart.uniqueFn = this.gcart.slotAfn + " + " + this.gcart.slotBfn;

                this.gcart.header.setRegion(Header.Region.JAPAN);
                gcart.header.setCartName(this.gcart.uniqueFn); // Was overridden by call to loadFile
                this.loaded = true;
                this.app.completeLoad();
            }

            /// <summary>
            /// Expects gcart to hold the BS-X BIOS. An empty slota skips the slot-A image and its
            /// type check; both save buffers are still mapped and named after the BIOS.
            /// </summary>
            public Boolean loadBsx(String slota)
            {
                Gcart tmpA = new Gcart();

                if (slota != "")
                {
                    if (this.loadFile(slota, this.slotArom, ref tmpA) == false)
                    {
                        this.app.showError("BS-X Rom: " + tmpA.error);
                        return false;
                    }

                    if (tmpA.header.getType() != Header.Type.SNES_BSXROM)
                    {
                        this.app.showError(this.lang.get("error_bsx_rom"));
                        return false;
                    }
                }

                // Allocate memory to be used by rtc and flash cart support 
                this.sram.map(new byte[32768], 32768);

                // gcart.fn == the bios (display nothing now)
                this.loadMemory(this.gcart.fn, "srm", this.sram);

                // Allocate memory to be used by rtc and flash cart support 
                this.slotAsram.map(new byte[524288], 524288);

                // 'psr' extention for bs memory files (expected?)
                this.loadMemory(this.gcart.fn, "psr", this.slotAsram);

                // Used for fetching sram file
                this.gcart.slotAfn = this.gcart.fn;
                // slotAfn is the BIOS name here, and unload sees the BIOS header type, so slot A's
                // save goes back to the BIOS's .psr file.
                this.gcart.slotApath = this.gcart.path;

                // Display bios filename when a rom is not used
                this.gcart.uniqueFn = (slota == "") ? this.gcart.fn : tmpA.fn;

                gcart.header.setCartName(this.gcart.uniqueFn);
                this.gcart.header.setRegion(Header.Region.JAPAN);
                this.loaded = true;
                this.app.completeLoad();

                return true;
            }

            /// <summary>
            /// Expects gcart to hold the base image chosen earlier; the optional data pack goes
            /// into slot A, but only the base image's save RAM is mapped and loaded.
            /// </summary>
            public void loadBsxSlotted(String slota)
            {
                Gcart tmpA = new Gcart();

                if (slota != "")
                {
                    if (this.loadFile(slota, this.slotArom, ref tmpA) == false)
                    {
                        this.app.showError("BSX Flash " + tmpA.error);
                        return;
                    }
                }

                if (this.gcart.header.getSramSize() > 0)
                {
                    this.sram.map(new byte[this.gcart.header.getSramSize()], this.gcart.header.getSramSize());
                    this.loadMemory(this.gcart.fn, "srm", this.sram);
                }

                this.gcart.uniqueFn = this.gcart.fn;

                // Example: base "base" with pack "pack" shows as "base + pack".
                if (slota != "")
                    this.gcart.uniqueFn += " + " + tmpA.fn;

                this.gcart.header.setCartName(this.gcart.uniqueFn);
                this.gcart.header.setRegion(Header.Region.JAPAN);
                this.loaded = true;
                this.app.completeLoad();
            }

            private void loadSnes()
            {
                if (this.gcart.header.getSramSize() > 0)
                {
                    this.sram.map(new byte[this.gcart.header.getSramSize()], this.gcart.header.getSramSize());
                    this.loadMemory(this.gcart.fn, "srm", this.sram);
                }

                // SRTC or SPC7110-RTC (stored as bytes)
                if (gcart.header.getChipState().srtc || gcart.header.getChipState().spc7110rtc)
                {
                    this.rtc.map(new byte[20], 20);
                    this.loadMemory(gcart.fn, "rtc", this.rtc);
                }

                string cartName = this.gcart.header.getCartName();

                // Make sure its not anything crazy that might crash the program
                this.gcart.header.setCartName((cartName.IndexOf("?") == -1 && cartName != "" ) ? cartName : this.gcart.fn);

                this.gcart.uniqueFn = this.gcart.fn;
                this.loaded = true;
                this.app.completeLoad();
            }

            /// <summary>
            /// A BIOS is loaded into slot A only when the image is not itself a BIOS and
            /// sms_use_bios is on. JAPAN picks the Japanese path, USA and EUROPE share the US path,
            /// and any other region leaves biosFn empty so no BIOS is loaded.
            /// </summary>
            public void loadSms()
            {
                string biosFn = "";

                Header.Region region = this.getCfgRegion();

                if (this.gcart.header.getType() != Header.Type.SMS_BIOS && cfg.get<bool>("sms_use_bios"))
                {
                    switch (region)
                    {
                        case Header.Region.JAPAN:
                            biosFn = cfg.get<string>("sms_path_jp_bios");
                            break;

                        case Header.Region.USA:
                        case Header.Region.EUROPE:
                            biosFn = cfg.get<string>("sms_path_us_bios");
                            break;
                    }
                }

                // Prepare slot A for loading the card in
                if (biosFn != "")
                {
                    Gcart tmp = new Gcart();

                    // A failed BIOS load is only a warning; the cart still loads without it.
                    if (this.loadFile(biosFn, this.slotArom, ref tmp))
                    {
                        this.gcart.slotAfn = tmp.fn;
                        this.gcart.slotApath = tmp.path;
                    }

                    else
                        this.app.showWarning("Slot Rom: " + tmp.error);
                }

                if (this.gcart.header.getSramSize() > 0)
                {
                    this.sram.map(new byte[this.gcart.header.getSramSize()], this.gcart.header.getSramSize());
                    this.loadMemory(this.gcart.fn, "srm", this.sram);
                }

                // SMS images always show their file name, whatever the header holds.
                this.gcart.header.setCartName(this.gcart.fn);

                this.gcart.uniqueFn = this.gcart.fn;
                this.loaded = true;
                this.app.completeLoad();
            }

            /// <summary>
            /// Reads "&lt;save dir&gt;&lt;fn&gt;.&lt;extension&gt;" into a buffer that the caller
            /// has just mapped. A missing or unreadable file leaves the buffer as it was; a file
            /// larger than the buffer is cut to fit, and a shorter one fills only the start.
            /// </summary>
            private void loadMemory(String fn, String extension, Memory memory)
            {
                string p = this.getSramPath() + fn + "." + extension;

                File file = new File(p);
                byte[] data = file.fetch();

                // Nothing to do, file doesn't (or shouldn't) exist?
                if (file.getError() != File.Error.FINE)
                    return;

                System.Buffer.BlockCopy(data, 0, memory.getData(), 0, (int)Math.Min(file.getSize(), memory.getSize()));
            }

            /// <summary>
            /// Skips unmapped buffers (size 0) and buffers that are all zero, so a game that never
            /// wrote save data creates no file and does not overwrite an existing one.
            /// </summary>
            private void saveMemory(String fn, String extension, Memory memory)
            {
                if (memory.getSize() == 0)
                    return;

                if (this.hasMemoryContent(memory.getData(), memory.getSize()) == false)
                    return;

                string p = this.getSramPath() + fn + "." + extension;

                File file = new File(p);
                file.write(p, memory.getData(), memory.getSize());
            }

            /// <summary>
            /// Scans the first size bytes and stops at the first non-zero byte; size 0 gives false.
            /// </summary>
            private Boolean hasMemoryContent(byte[] data, uint size)
            {
                for (uint i = 0; i < size; i++)
                    if (data[i] != 0)
                        return true;

                return false;
            }

            /// <summary>
            /// Does nothing unless a load finished. Buffers are unpinned before their contents are
            /// written out.
            /// </summary>
            public void unload()
            {
                if (this.loaded == false)
                    return;

                unpinning();

                this.saveMemory(this.gcart.fn, "srm", this.sram);
                this.saveMemory(this.gcart.fn, "rtc", this.rtc);

                // Sufami Turbo (save carts); a BS-X slot A goes back to the BIOS's .psr it came from
                this.saveMemory(this.gcart.slotAfn, this.gcart.header.getType() == Header.Type.SNES_BSXROM_BIOS ? "psr" : "srm", this.slotAsram);
                this.saveMemory(this.gcart.slotBfn, "srm", this.slotBsram);

                this.loaded = false;
            }

            /// <summary>
            /// Looks up unit in App.systemIdent and reads the config key "&lt;ident&gt;_path_sram",
            /// adding a backslash. Example: ident "snes" reads snes_path_sram. A missing entry or
            /// an empty setting leaves "\", which becomes APP_DIR plus "sram\". If the directory
            /// cannot be created, APP_DIR itself is used.
            /// </summary>
            private string getSramPath()
            {
                // Could just use /emu (or game access) directory?
                string p = "\\";

                foreach (KeyValuePair<Cart._System, string> pair in App.systemIdent)
                {
                    if (pair.Key == this.unit)
                    {
                        p = cfg.get<String>(pair.Value + "_path_sram") + "\\";
                        break;
                    }
                }

                if (p == "\\")
                    p = App.APP_DIR + "sram\\";

                if (File.generateDir(p) == true)
                    return p;

                return App.APP_DIR;
            }

            /// <summary>
            /// Has the side effects of a real load: it sets unit and overwrites rom and gcart. It
            /// is true only when the file opens and its detected type equals type.
            /// </summary>
            public Boolean testFile(_System unit, String fn, Header.Type type)
            {
                this.unit = unit;

                if (this.loadFile(fn, this.rom, ref this.gcart) == true)
                    if (this.gcart.header.getType() == type)
                        return true;

                return false;
            }

            /// <summary>
            /// Fills memory and cart from a file, or sets cart.error and returns false without
            /// touching memory. size tracks the valid bytes, which can be fewer than data.Length
            /// after the copier header is removed.
            /// </summary>
            private Boolean loadFile(String fn, Memory memory, ref Gcart cart)
            {
                File file = new File(fn);
                File.Error err;
                byte[] data = file.fetch();

                // unzip returns null data in some cases
                if ((err = file.getError()) != File.Error.FINE)
                {
                    cart.error = this.formatError(err, fn);
                    return false;
                }

                uint size = file.getSize();

                // Remove copier header
                if ((size & 0x7FFF) == 512)
                {
                    size -= 512;
                    System.Buffer.BlockCopy(data, 512, data, 0, (int)size);
                }

                // ALLOC 1K
                if ((size % 1024) != 0)
                {
                    uint pad = 1024 - (size % 1024);
                    byte[] tmp = new byte[(size + pad)];

                    System.Buffer.BlockCopy(data, 0, tmp, 0, (int)size);
                    data = tmp;

                    size += pad;
                }

                memory.map(data, size);

                cart.fn = file.getFilename();
                cart.path = file.getPath();
                // The header sees the trimmed and padded size, not the size of the file on disk.
                cart.header = new Header(size, data);
                cart.header.detect(this.unit);

                return true;
            }

            /// <summary>
            /// OPEN, FINE and any unlisted error all give the generic load message; each message
            /// ends with a newline and the file name.
            /// </summary>
            private string formatError(File.Error error, string fn)
            {
                switch (error)
                {
                    case File.Error.OPEN: 
                    case File.Error.FINE: 
                        return this.lang.get("load_error") + "\n" + fn;

                    case File.Error.EXTRACTOR_DLL: 
                        return this.lang.get("extract_error") + "\n" + fn;

                    case File.Error.TAR_GZ:
                       return this.lang.get("tgz_error") + "\n" + fn;
                }

                return this.lang.get("load_error") + "\n" + fn;
            }
        #endregion

        #region Memory Manipulation
            /// <summary>
            /// Pins all seven buffers; unpinning undoes the same set, and unload calls it before
            /// saving.
            /// </summary>
            public void pinning()
            {
                this.rom.pinning();
                this.sram.pinning();
                this.rtc.pinning();

                this.slotArom.pinning();
                this.slotBrom.pinning();

                this.slotAsram.pinning();
                this.slotBsram.pinning();
            }

            public void unpinning()
            {
                this.rom.unpinning();
                this.sram.unpinning();
                this.rtc.unpinning();

                this.slotArom.unpinning();
                this.slotAsram.unpinning();

                this.slotBrom.unpinning();
                this.slotBsram.unpinning();
            }
        #endregion
        }
    }
