/*
 * Selects one of three native emulator cores at run time and exposes it through one set of entry
 * points. Each core library (SnesCore.dll, GenesisCore.dll, SmsCore.dll) is declared with the same
 * sixteen Cdecl entry points plus its own setCartMemory. assignCore binds the public static
 * delegate fields to one core's imports, and callers then go through those fields without knowing
 * which library answers. The fields are process-wide shared state: they are null until assignCore
 * runs, and every later call goes to whichever core was bound last. Cartridge memory is not routed
 * this way, so callers must pick the matching public setCartMemory import themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaroLor
{
    /// <summary>
    /// Static-only holder: the extern declarations are private except the setCartMemory ones, so
    /// the rest of the program reaches a core only through the delegate fields below.
    /// </summary>
    public class DLLCore
    {
        /// <summary>
        /// SNES core imports. The entry point names here are the same strings used for the Genesis
        /// and SMS libraries; only the DLL name and the C# method name tell the three sets apart.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "setHwnd", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesSetHwnd(IntPtr wih);
        [DllImport("SnesCore.dll", EntryPoint = "clearVideo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesClearVideo();
        [DllImport("SnesCore.dll", EntryPoint = "clearAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesClearAudio();
        [DllImport("SnesCore.dll", EntryPoint = "pauseAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesPauseAudio();
        [DllImport("SnesCore.dll", EntryPoint = "playAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesPlayAudio();
        [DllImport("SnesCore.dll", EntryPoint = "test", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesCoreTest();
        [DllImport("SnesCore.dll", EntryPoint = "power", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesPower();
        [DllImport("SnesCore.dll", EntryPoint = "reset", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesReset();
        [DllImport("SnesCore.dll", EntryPoint = "enter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesEnter();
        /// <summary>
        /// Public and called directly rather than through a delegate, because the three cores take
        /// different numbers of buffers (seven pairs here, two for Genesis, three for SMS). Each
        /// byte array is marshaled as a pointer to its first element with no length, so every array
        /// is followed by a uint carrying its size in bytes. A null array goes across as a null
        /// pointer, which a caller could pass for a slot with no data along with a size of zero.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "setCartMemory", CallingConvention = CallingConvention.Cdecl)]
        public static extern void snesSetCartMemory(byte[] rom, uint romSize,
                                              byte[] sram, uint sramSize,
                                              byte[] rtc, uint rtcSize,
                                              byte[] slotArom, uint slotAromSize,
                                              byte[] slotAsram, uint slotAsramSize,
                                              byte[] slotBrom, uint slotBromSize,
                                              byte[] slotBsram, uint slotBsramSize);
        /// <summary>
        /// The two Header enums are passed by value as their underlying integer values, so their
        /// member values must stay in step with what the native core expects.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "map", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesMap(Header.Type type,
                                          Header.Region region,
                                          uint unit);
        /// <summary>
        /// The return is marshaled as a one-byte bool to match the native return type; without
        /// MarshalAs I1 the default four-byte BOOL marshaling would read the wrong width. The bool
        /// parameters carry no MarshalAs and use default marshaling.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "initVideo", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool snesInitVideo(IntPtr wih, int width, int height, bool vsync, bool fullscreen);
        /// <summary>
        /// Same one-byte bool return convention as snesInitVideo; the three uint arguments are
        /// handed straight to the core unchanged.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "initSound", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool snesInitSound(bool audio_active, uint speed, uint frequency, uint volume);
        /// <summary>
        /// All six color arguments go across as plain ints except the last, which is a bool under
        /// default marshaling.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "updateColor", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesUpdateColor(int contrast, int gamma,
                                          int brightness, int filter_type,
                                          int ntsc_filter_cable,
                                          bool ntsc_filter_merge);
        /// <summary>
        /// Each of these settings takes effect only when called through the delegate fields after
        /// assignCore has bound this core.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "setHWFilter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesSetHwFilter(int filter);
        [DllImport("SnesCore.dll", EntryPoint = "setCounter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesSetCounter(bool state);
        [DllImport("SnesCore.dll", EntryPoint = "setScanlines", CallingConvention = CallingConvention.Cdecl)]
        private static extern void snesSetScanlines(bool state, uint intensity);

        /// <summary>
        /// Genesis core imports, in the same order and with the same signatures as the SNES set so
        /// that assignCore can bind them to the same delegate types.
        /// </summary>
        [DllImport("GenesisCore.dll", EntryPoint = "setHwnd", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genSetHwnd(IntPtr wih);
        [DllImport("GenesisCore.dll", EntryPoint = "clearVideo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genClearVideo();
        [DllImport("GenesisCore.dll", EntryPoint = "clearAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genClearAudio();
        [DllImport("GenesisCore.dll", EntryPoint = "pauseAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genPauseAudio();
        [DllImport("GenesisCore.dll", EntryPoint = "playAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genPlayAudio();
        [DllImport("GenesisCore.dll", EntryPoint = "test", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genCoreTest();
        [DllImport("GenesisCore.dll", EntryPoint = "power", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genPower();
        [DllImport("GenesisCore.dll", EntryPoint = "reset", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genReset();
        [DllImport("GenesisCore.dll", EntryPoint = "enter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genEnter();
        /// <summary>
        /// Genesis takes only a ROM and an SRAM buffer, each followed by its byte length; the
        /// caller must choose this overload when the Genesis core is active.
        /// </summary>
        [DllImport("GenesisCore.dll", EntryPoint = "setCartMemory", CallingConvention = CallingConvention.Cdecl)]
        public static extern void genSetCartMemory(byte[] rom, uint romSize, byte[] sram, uint sramSize);
        [DllImport("GenesisCore.dll", EntryPoint = "map", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genMap(Header.Type type,
                                          Header.Region region,
                                          uint unit);
        /// <summary>
        /// Return width handling matches the SNES and SMS initVideo imports, so the InitVideo
        /// delegate sees an ordinary managed bool from any core.
        /// </summary>
        [DllImport("GenesisCore.dll", EntryPoint = "initVideo", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool genInitVideo(IntPtr wih, int width, int height, bool vsync, bool fullscreen);
        [DllImport("GenesisCore.dll", EntryPoint = "initSound", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool genInitSound(bool audio_active, uint speed, uint frequency, uint volume);
        [DllImport("GenesisCore.dll", EntryPoint = "updateColor", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genUpdateColor(int contrast, int gamma,
                                          int brightness, int filter_type,
                                          int ntsc_filter_cable,
                                          bool ntsc_filter_merge);
        [DllImport("GenesisCore.dll", EntryPoint = "setHWFilter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genSetHwFilter(int filter);
        [DllImport("GenesisCore.dll", EntryPoint = "setCounter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genSetCounter(bool state);
        [DllImport("GenesisCore.dll", EntryPoint = "setScanlines", CallingConvention = CallingConvention.Cdecl)]
        private static extern void genSetScanlines(bool state, uint intensity);

        /// <summary>
        /// SMS core imports, again mirroring the SNES set entry point for entry point except
        /// setCartMemory.
        /// </summary>
        [DllImport("SmsCore.dll", EntryPoint = "setHwnd", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsSetHwnd(IntPtr wih);
        [DllImport("SmsCore.dll", EntryPoint = "clearVideo", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsClearVideo();
        [DllImport("SmsCore.dll", EntryPoint = "clearAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsClearAudio();
        [DllImport("SmsCore.dll", EntryPoint = "pauseAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsPauseAudio();
        [DllImport("SmsCore.dll", EntryPoint = "playAudio", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsPlayAudio();
        [DllImport("SmsCore.dll", EntryPoint = "test", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsCoreTest();
        [DllImport("SmsCore.dll", EntryPoint = "power", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsPower();
        [DllImport("SmsCore.dll", EntryPoint = "reset", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsReset();
        [DllImport("SmsCore.dll", EntryPoint = "enter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsEnter();
        /// <summary>
        /// SMS takes ROM, SRAM and one extra slot ROM buffer, three array and size pairs in all.
        /// </summary>
        [DllImport("SmsCore.dll", EntryPoint = "setCartMemory", CallingConvention = CallingConvention.Cdecl)]
        public static extern void smsSetCartMemory(byte[] rom, uint romSize,
                                              byte[] sram, uint sramSize,
                                              byte[] slotArom, uint slotAromSize);
        [DllImport("SmsCore.dll", EntryPoint = "map", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsMap(Header.Type type,
                                          Header.Region region,
                                          uint unit);
        [DllImport("SmsCore.dll", EntryPoint = "initVideo", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool smsInitVideo(IntPtr wih, int width, int height, bool vsync, bool fullscreen);
        [DllImport("SmsCore.dll", EntryPoint = "initSound", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool smsInitSound(bool audio_active, uint speed, uint frequency, uint volume);
        [DllImport("SmsCore.dll", EntryPoint = "updateColor", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsUpdateColor(int contrast, int gamma,
                                          int brightness, int filter_type,
                                          int ntsc_filter_cable,
                                          bool ntsc_filter_merge);
        [DllImport("SmsCore.dll", EntryPoint = "setHWFilter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsSetHwFilter(int filter);
        [DllImport("SmsCore.dll", EntryPoint = "setCounter", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsSetCounter(bool state);
        [DllImport("SmsCore.dll", EntryPoint = "setScanlines", CallingConvention = CallingConvention.Cdecl)]
        private static extern void smsSetScanlines(bool state, uint intensity);

        /// <summary>
        /// Delegate types whose signatures match the extern declarations above. Method group
        /// conversion in assignCore only compiles when parameter and return types line up, so
        /// adding or changing a parameter on one core's import means changing the delegate and the
        /// other two cores' imports as well.
        /// </summary>
        public delegate void SetHwnd(IntPtr wih);
        public delegate void ClearVideo();
        public delegate void ClearAudio();
        public delegate void PauseAudio();
        public delegate void PlayAudio();
        public delegate void CoreTest();
        public delegate void Power();
        public delegate void Reset();
        public delegate void Enter();
        /// <summary>
        /// Same parameter list as the three map imports, so the enum values pass through the
        /// delegate unchanged to whichever core is bound.
        /// </summary>
        public delegate void Map(Header.Type type,
                                          Header.Region region,
                                          uint unit);
        /// <summary>
        /// Declared without MarshalAs: the delegate is only invoked from managed code and wraps the
        /// extern method, whose own declaration does the one-byte return marshaling.
        /// </summary>
        public delegate bool InitVideo(IntPtr wih, int width, int height, bool vsync, bool fullscreen);
        public delegate bool InitSound(bool audio_active, uint speed, uint frequency, uint volume);
        public delegate void UpdateColor(int contrast, int gamma,
                                          int brightness, int filter_type,
                                          int ntsc_filter_cable,
                                          bool ntsc_filter_merge);
        public delegate void SetHwFilter(int filter);
        public delegate void SetCounter(bool state);
        public delegate void SetScanlines(bool state, uint intensity);

        /// <summary>
        /// Shared, mutable binding of the active core. Until assignCore has run these are null and
        /// invoking any of them throws NullReferenceException; after a switch, every caller gets
        /// the newly chosen core on its next call.
        /// </summary>
        public static SetHwnd setHwnd;
        public static ClearVideo clearVideo;
        public static ClearAudio clearAudio;
        public static PauseAudio pauseAudio;
        public static PlayAudio playAudio;
        public static CoreTest coreTest;
        public static Power power;
        public static Reset reset;
        public static Enter enter;
        public static Map map;
        public static InitVideo initVideo;
        public static InitSound initSound;
        public static UpdateColor updateColor;
        public static SetHwFilter setHwFilter;
        public static SetCounter setCounter;
        public static SetScanlines setScanlines;

        /// <summary>
        /// Points all sixteen delegate fields at the chosen core's imports in one pass, so no field
        /// is left bound to a different library after a successful switch. setCartMemory is not
        /// touched here and must be matched to the same system by the caller. For example,
        /// assignCore(Cart._System.SNES) followed by power() calls the power entry point in
        /// SnesCore.dll.
        /// </summary>
        public static void assignCore(Cart._System system)
        {
            // There is no default case: a system value other than SMS, SNES or GENESIS leaves
            // every field as it was, either null or still bound to the previously chosen core,
            // with no error raised.
            switch (system)
            {
                // Each case assigns the same sixteen fields in the same order; keeping the three
                // cases parallel is what guarantees a complete switch.
                case Cart._System.SMS:
                    setHwnd = smsSetHwnd;
                    clearVideo = smsClearVideo;
                    clearAudio = smsClearAudio;
                    pauseAudio = smsPauseAudio;
                    playAudio = smsPlayAudio;
                    coreTest = smsCoreTest;
                    power = smsPower;
                    reset = smsReset;
                    enter = smsEnter;
                    map = smsMap;
                    initVideo = smsInitVideo;
                    initSound = smsInitSound;
                    updateColor = smsUpdateColor;
                    setHwFilter = smsSetHwFilter;
                    setCounter = smsSetCounter;
                    setScanlines = smsSetScanlines;
                    break;
                // Switching to SNES replaces the delegates only; this code does not clear video or
                // audio or power down the core that was bound before.
                case Cart._System.SNES:
                    setHwnd = snesSetHwnd;
                    clearVideo = snesClearVideo;
                    clearAudio = snesClearAudio;
                    pauseAudio = snesPauseAudio;
                    playAudio = snesPlayAudio;
                    coreTest = snesCoreTest;
                    power = snesPower;
                    reset = snesReset;
                    enter = snesEnter;
                    map = snesMap;
                    initVideo = snesInitVideo;
                    initSound = snesInitSound;
                    updateColor = snesUpdateColor;
                    setHwFilter = snesSetHwFilter;
                    setCounter = snesSetCounter;
                    setScanlines = snesSetScanlines;
                    break;
                // Genesis binding; like the other cases it relies on the gen imports having
                // exactly the delegate signatures.
                case Cart._System.GENESIS:
                    setHwnd = genSetHwnd;
                    clearVideo = genClearVideo;
                    clearAudio = genClearAudio;
                    pauseAudio = genPauseAudio;
                    playAudio = genPlayAudio;
                    coreTest = genCoreTest;
                    power = genPower;
                    reset = genReset;
                    enter = genEnter;
                    map = genMap;
                    initVideo = genInitVideo;
                    initSound = genInitSound;
                    updateColor = genUpdateColor;
                    setHwFilter = genSetHwFilter;
                    setCounter = genSetCounter;
                    setScanlines = genSetScanlines;
                    break;
            }
        }
    }
}
