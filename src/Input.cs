/*
 * Connects a WPF input-mapping screen to a native emulator core and keeps the core's button
 * mappings in step with the config. The constructor registers each instance in a static list and
 * binds its delegate fields to the SmsCore or SnesCore entry points for its system. prepare()
 * stops every capture in progress, makes this instance the target of the static MAP/UNMAP calls,
 * runs init() once, and then fills the shared static combo boxes and grid. init() hands the window
 * handle to the core, initializes it, reads devices and their objects, and pushes saved port and
 * mapping values from the config into the core. MAP arms a capture in the core and starts a
 * background thread that pumps the core every 16 ms until the capture ends, then saves the result
 * to the config and redraws the grid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuaroLor
{
    /// <summary>
    /// Every constructed instance is appended to a static list, which getInputByIdent and
    /// endAllPolling walk; nothing stops two instances from sharing a system, and lookup returns
    /// the first one.
    /// </summary>
    public class Input
    {
        #region // Startup //
        /// <summary>
        /// Resets inputObject to null, so the previously active instance no longer receives
        /// MAP/UNMAP until prepare() runs again. The static app field is not set here; only the
        /// _app instance field is.
        /// </summary>
        public Input(Config cfg, App _app, Cart._System system)
        {
            if (list == null)
                list = new List<Input>();
            list.Add(this);

            this._app = _app;
            this.cfg = cfg;
            this.system = system;
            this.coreInit = false;
            this.deviceCount = 0;
            this.deviceIndex = 0;
            Input.inputObject = null;
            this.pollthread = null;
            this.stopPoll = false;
            // Devices is a struct, so the array holds 20 default entries whose fields are written
            // in place through the index.
            this.deviceList = new Devices[MAX_DEVICE_ELEMENTS];

            prepareDelegates(system);
        }

        /// <summary>
        /// SNES and GENESIS share the SnesCore.dll entry points. For any other system value the
        /// delegate fields stay null.
        /// </summary>
        private void prepareDelegates(Cart._System system)
		{
            // sysName prefixes every config key this class builds and the language key of the
            // missing-DLL warning.
            this.sysName = App.systemIdent[system];

            switch (system)
			{
                case Cart._System.SMS:
                    this.setHwnd = smsSetHwnd;
                    this.initInput = smsInit;
                    this.getInputDeviceIdList = smsGetInputDeviceIdList;
                    this.getInputDeviceName = smsGetInputDeviceName;
                    this.getInputDevicePort = smsGetInputDevicePort;
                    this.getInputDeviceObjectIdList = smsGetInputDeviceObjectIdList;
                    this.getInputDeviceObjectEntry = smsGetInputDeviceObjectEntry;
                    this.updateInputMap = smsUpdateInputMap;
                    this.readInputMap = smsReadInputMap;
                    this.unmapInput = smsUnmapInput;
                    this.setInputPort = smsSetInputPort;
                    this.captureReady = smsCaptureReady;
                    this.isInputCapturing = smsIsInputCapturing;
                    this.endInputCapturing = smsEndInputCapturing;
                    this.pollInput = smsPollInput;
                    break;
                case Cart._System.SNES:
                case Cart._System.GENESIS:
                    this.setHwnd = snesSetHwnd;
                    this.initInput = snesInit;
                    this.getInputDeviceIdList = snesGetInputDeviceIdList;
                    this.getInputDeviceName = snesGetInputDeviceName;
                    this.getInputDevicePort = snesGetInputDevicePort;
                    this.getInputDeviceObjectIdList = snesGetInputDeviceObjectIdList;
                    this.getInputDeviceObjectEntry = snesGetInputDeviceObjectEntry;
                    this.updateInputMap = snesUpdateInputMap;
                    this.readInputMap = snesReadInputMap;
                    this.unmapInput = snesUnmapInput;
                    this.setInputPort = snesSetInputPort;
                    this.captureReady = snesCaptureReady;
                    this.isInputCapturing = snesIsInputCapturing;
                    this.endInputCapturing = snesEndInputCapturing;
                    this.pollInput = snesPollInput;
                    break;
            }
        }
        #endregion

        #region // Prepare //
        /// <summary>
        /// Order matters: the core gets the window handle before initInput, and readDevices must
        /// fill deviceList before transferCfgToCore iterates it. If initInput returns false, an
        /// error is shown, the app is killed and coreInit stays false.
        /// </summary>
        public void init()
        {
            if (this.coreInit)
                return;
                
            setHwnd(_app.mainHwndHandle);

            if (initInput() == false)
            {
                Input.app.showError(Input.app.lang.get("din_error"));
                Input.app.kill();
                return;
            }

            readDevices();
            transferCfgToCore();

            // Set only after every step has returned, so an exception such as DllNotFoundException
            // leaves init free to run again on a later prepare().
            this.coreInit = true;
        }

        /// <summary>
        /// Linear search over the registered instances; returns null when none has the given
        /// system.
        /// </summary>
        public static Input getInputByIdent(Cart._System ident)
        {
            Input input = null;

            foreach (Input item in list)
            {
                if (item.system == ident)
                {
                    input = item;
                    break;
                }
            }

            return input;
        }

        // Maps all input devices and the elements associated with them
        private void readDevices()
        {
            byte[] buffer;
            uint _deviceCount;

            // Map the user's input devices, their ids, 
            // and the ports that they are plugged into
            buffer = new byte[MAX_DEVICE_ELEMENTS];
            // The core writes one device id per byte into the buffer and returns how many it
            // wrote, so ids fit in 0–255. Entry i of deviceList then describes buffer[i].
            _deviceCount = getInputDeviceIdList(buffer);
            this.deviceCount = _deviceCount;

            for (uint i = 0; i < _deviceCount; i++)
            {
                uint id = buffer[i];
                deviceList[i].id = id;
                deviceList[i].port = getInputDevicePort(id);
                // The core fills a fixed 30-byte name buffer; bytes it does not write stay zero.
                byte[] name = new byte[30];
                getInputDeviceName(id, name);
                // Decodes with the system default code page and removes every NUL, so "Pad"
                // followed by zero padding becomes "Pad".
                deviceList[i].name = Encoding.Default.GetString(name).Replace("\0", string.Empty);
            }
        }

        // Load map 'device - button' to the map, based in the ident
        private void transferCfgToCore()
        {
            // Ports are set before object mappings. readObjectList takes the entry by ref so the
            // new object list is stored in deviceList itself; setObjectsFromCfg only reads its
            // copy.
            setDeviceByPortFromCfg(Port.Port1);
            setDeviceByPortFromCfg(Port.Port2);
            for (uint i = 0; i < this.deviceCount; i++)
            {
                readObjectList(ref deviceList[i]);
                setObjectsFromCfg(deviceList[i]);
            }
        }

        // Set the device in a port accord to the value in the .cfg
        private void setDeviceByPortFromCfg(Port port)
        {
            // With Port1 = 1, a sysName of "sms" gives the key "sms_port_1". The core is told
            // about the port only if a device with the saved id also reports that same port;
            // otherwise nothing is sent.
            uint id = (uint)cfg.get<Int32>(this.sysName + "_port_" + Convert.ToString((Int32)port));
  
            for (uint i = 0; i < this.deviceCount; i++)
            {
                if (deviceList[i].id == id && deviceList[i].port == port)
                {
                    setInputPort(port, id);
                    break;
                }
            }
        }

        // Generate a full list of I/Os objects from a specified device
        private void readObjectList(ref Devices device)
        {
            // Object ids come back one per byte, like device ids. A fresh 20-entry list is
            // allocated on every call.
            byte[] buffer = new byte[MAX_INPUT_ELEMENTS];
            string[] entry;

            device.iobjectCount = getInputDeviceObjectIdList(device.id, buffer);
            device.iobjectList = new IObject[MAX_INPUT_ELEMENTS];

            for (uint i = 0; i < device.iobjectCount; i++)
            {
                device.iobjectList[i].id = buffer[i];
                entry = getObjectEntry(device.id, device.iobjectList[i].id);
                // Only the first '|' field is kept; it is the button name used in config keys and
                // prompts.
                device.iobjectList[i].button = entry[0];
            }
        }

        /// <summary>
        /// The core writes a NUL-padded entry of at most 70 bytes. After the NULs are stripped it
        /// is split on '|', so "a|b|c" gives three fields. setGrid reads fields 0, 1 and 2 as the
        /// button, device and map columns.
        /// </summary>
        private string[] getObjectEntry(uint deviceId, uint iobjectId)
        {
            byte[] buffer = new byte[70];
            string[] entryArray;

            getInputDeviceObjectEntry(deviceId, iobjectId, buffer);
            string entry = Encoding.Default.GetString(buffer).Replace("\0", string.Empty);
            entryArray = entry.Split(new Char[] { '|' });

            return entryArray;
        }

        // Set the objects from a device based in the values in the .cfg
        private void setObjectsFromCfg(Devices device)
        {
            // Any exception from reading or applying one entry is swallowed, so that object keeps
            // whatever mapping the core already had and the loop moves on to the next object.
            for (uint i = 0; i < device.iobjectCount; i++)
            {
                try
                {
                    uint mapEntry = (uint)cfg.get<Int32>(getCfgIdent(device, device.iobjectList[i].button));
                    updateInputMap(device.id, device.iobjectList[i].id, mapEntry);
                }
                catch { }
            }
        }

        /// <summary>
        /// The key is lower-cased as a whole: sysName "SMS", device "Pad", Port1 and button "Up"
        /// give "sms_pad_1_up". Because the device name is part of the key, a renamed device does
        /// not find its saved values.
        /// </summary>
        private string getCfgIdent(Devices device, string button)
        {
            string portId = Convert.ToString((Int32)device.port);
            return (this.sysName + "_" + device.name + "_" + portId + "_" + button).ToLower();
        }

        /// <summary>
        /// endAllPolling runs first so that no capture thread of any instance writes to the config
        /// or the shared grid while the controls are rebuilt. inputObject is set before init, so
        /// MAP/UNMAP target this instance. init() does nothing after its first success.
        /// </summary>
        public void prepare()
        {
            endAllPolling();
            Input.inputObject = this;

            try
            {
                clearUI();
                init();

                setDeviceComboByPort(Port.Port1);
                setDeviceComboByPort(Port.Port2);
         
                for (uint i = 0; i < this.deviceCount; i++)
                {
                    // Fill the combobox with the device list
                    ComboBoxItem item = new ComboBoxItem();
                    // Each item in the device combo stores its deviceList index in TabIndex, not
                    // the device id; setDevice relies on this.
                    item.Content = deviceList[i].port + " : " + deviceList[i].name;

                    // IsSelected is set before the Selected handler is attached, so filling the
                    // list does not fire setDevice.
                    if (i == 0)
                        item.IsSelected = true;

                    item.TabIndex = (int)i;
                    item.Selected += setDevice;
                    comboDevices.Items.Add(item);
                }
                comboDevices.IsEnabled = true;
                buttonEmpty.IsEnabled = true;

                deviceIndex = 0;
                // With zero devices, entry 0 is a default struct whose iobjectCount is 0, so the
                // grid only gets its columns.
                setGrid(deviceList[0]);
            }
            catch (DllNotFoundException)
            {
                // When a core DLL cannot be loaded, the active instance is cleared so MAP/UNMAP do
                // nothing, and a warning keyed by sysName + "_core_dll" is shown. Other exceptions
                // propagate.
                Input.inputObject = null;
                Input.app.showWarning(Input.app.lang.get(this.sysName + "_core_dll"));
            }
        }

        /// <summary>
        /// Each port combo starts with a "none" item whose TabIndex is 0, followed by the devices
        /// that report this port, with TabIndex holding the device id. The saved id marks the
        /// matching item as selected.
        /// </summary>
        private void setDeviceComboByPort(Port port)
        {
            ComboBox cb = null;

            switch (port)
            {
                case Port.Port1: cb = comboPort1; break;
                case Port.Port2: cb = comboPort2; break;
            }

            if (cb == null)
            {
                return;
            }

            uint id = (uint)cfg.get<Int32>(this.sysName + "_port_" + Convert.ToString((Int32)port));
            cb.IsEnabled = true;

            // Add none as default
            ComboBoxItem item = new ComboBoxItem();
            item.IsSelected = true;
            item.TabIndex = 0;
            item.Content = Input.app.lang.get("none");
            // Choosing "none" stores 0 under the port key and passes device id 0 to the core.
            item.Selected += setDeviceByPort;
            cb.Items.Add(item);

            // Add devices
            for (uint i = 0; i < this.deviceCount; i++)
            {
                if (deviceList[i].port == port)
                {
                    // Fill the combobox with the device list
                    item = new ComboBoxItem();

                    if (deviceList[i].id == id)
                        item.IsSelected = true;

                    item.TabIndex = (int)deviceList[i].id;
                    item.Content = deviceList[i].name;
                    item.Selected += setDeviceByPort;
                    cb.Items.Add(item);
                }
            }
        }

        // Change device in ports
        private void setDeviceByPort(object sender, RoutedEventArgs e)
        {
            // The port comes from the combo's Name and defaults to Port1 for any other name. The
            // choice is written to the config before the core is told, so both agree.
            ComboBoxItem selectedItem = (ComboBoxItem)sender;
            ComboBox box = ItemsControl.ItemsControlFromItemContainer(selectedItem) as ComboBox;
            Port port = Port.Port1;

            switch (box.Name)
            {
                case "InputPort1Box": port = Port.Port1; break;
                case "InputPort2Box": port = Port.Port2; break;
            }

            uint deviceId = (uint)selectedItem.TabIndex;

            cfg.set<Int32>(this.sysName + "_port_" + Convert.ToString((Int32)port), (Int32)deviceId);
            setInputPort(port, deviceId);
        }

        // Change active device in the list
        private void setDevice(object sender, RoutedEventArgs e)
        {
            // Any capture in progress is stopped before switching, because oMap and poll read
            // deviceList[deviceIndex].
            endPolling();
            ComboBoxItem selectedItem = (ComboBoxItem)sender;
            uint index = (uint)selectedItem.TabIndex;
            deviceIndex = index;
            Devices device = deviceList[index];
            setGrid(device);
        }
        #endregion

        #region // Input Mapping //
        /// <summary>
        /// The work runs through gridMap.Dispatcher.Invoke, which is synchronous, so the method can
        /// also be called from the poll thread. Rows are rebuilt from fresh core entries, so the
        /// map column always shows the core's current state.
        /// </summary>
        private void setGrid(Devices device)
        {
            endPolling();

            gridMap.Dispatcher.Invoke(
            DispatcherPriority.Normal,
            new DispatcherOperationCallback(
                delegate
                {
                    clearGrid();
                    textMap.Text = Input.app.lang.get("register_input");
                    for (uint i = 0; i < device.iobjectCount; i++)
                    {
                        string[] entry = getObjectEntry(device.id, device.iobjectList[i].id);
                        gridMap.Items.Add(new GridData() { Button = translate(entry[0]), Device = entry[1], Map = entry[2] });
                    }
                    return null;
                }), null);
        }

        /// <summary>
        /// Static entry point for the UI. It does nothing when no instance is active.
        /// </summary>
        public static void UNMAP()
        {
            if (Input.inputObject == null)
                return;

            Input.inputObject.unmapDevice();
        }

        /// <summary>
        /// The core clears every mapping of the selected device. Each object's map value is then
        /// read back and written to the config, so the saved values match the core.
        /// </summary>
        private void unmapDevice()
        {
            Devices device = deviceList[this.deviceIndex];
            unmapInput(device.id);
            setGrid(device);

            for (uint i = 0; i < device.iobjectCount; i++)
            {
                IObject obj = device.iobjectList[i];
                uint map = readInputMap(device.id, obj.id);
                cfg.set<Int32>(getCfgIdent(device, obj.button), (Int32)map);
            }
        }

        public static void endAllPolling()
        {
            if (Input.list == null)
                return;

            foreach (Input input in Input.list)
                input.endPolling();
        }

        /// <summary>
        /// Only signals the poll thread and does not wait for it. DllNotFoundException is ignored
        /// so this can run before any core has been loaded, as prepare() does through
        /// endAllPolling.
        /// </summary>
        private void endPolling()
        {
            try
            {
                endInputCapturing();
            }
            catch (DllNotFoundException) { }

            if (pollthread != null)
                stopPoll = true;
        }

        public static void MAP(uint index)
        {
            if (Input.inputObject == null)
                return;

            Input.inputObject.oMap(index);
        }

        /// <summary>
        /// iobjectIndex is written into the array element before the copy is taken, because poll
        /// reads it from deviceList. The steps are: stop any earlier capture, show the prompt, arm
        /// the core for this object, then start a poll thread.
        /// </summary>
        private void oMap(uint index)
        {
            this.deviceList[this.deviceIndex].iobjectIndex = index;
            Devices device = this.deviceList[this.deviceIndex];

            endPolling();
            textMap.Text = Input.app.lang.get("press_key") + " " + translate(device.iobjectList[index].button);

            captureReady(this.deviceList[this.deviceIndex].id, device.iobjectList[index].id);

            // Waits in 1 ms steps for an earlier poll thread to see stopPoll and clear pollthread,
            // then creates the new thread.
            do
            {
                Thread.Sleep(1);

                if (pollthread == null)
                {
                    pollthread = new Thread(poll);
                    break;
                }

            } while (pollthread != null);

            // A background thread does not keep the process alive.
            pollthread.IsBackground = true;
            pollthread.Start();
        }

        /// <summary>
        /// Works on a copy of the device taken at start. Every 16 ms it checks stopPoll and then
        /// lets the core poll, until the core reports that the capture has ended.
        /// </summary>
        private void poll()
        {
            Devices device = this.deviceList[this.deviceIndex];
            // Reset here because endPolling, which setGrid calls at the end of the previous
            // capture, leaves stopPoll true.
            this.stopPoll = false;

            do
            {
                Thread.Sleep(16);
                if (stopPoll)
                {
                    this.pollthread = null;
                    return;
                }
                pollInput();
            }
            while (isInputCapturing());

            // Set received ident in the Map
            IObject obj = device.iobjectList[device.iobjectIndex];
            // The captured value is read from the core and saved under the object's config key
            // before the grid is redrawn.
            uint map = readInputMap(device.id, obj.id);
            cfg.set<Int32>(getCfgIdent(device, obj.button), (Int32)map);
            setGrid(device);

            // Cleared last; this is what lets oMap start the next thread.
            this.pollthread = null;
        }
        #endregion

        #region // Auxilars //
        // Clear all controls in the user interface
        public static void clearUI()
        {
            // Uses the static controls, which must be assigned before any instance calls this.
            clearControls();
            clearGrid();
        }

        // Clear all controls in the user interface
        public static void clearControls()
        {
            comboDevices.Items.Clear();
            comboDevices.IsEnabled = false;

            comboPort1.Items.Clear();
            comboPort1.IsEnabled = false;

            comboPort2.Items.Clear();
            comboPort2.IsEnabled = false;

            buttonEmpty.IsEnabled = false;
        }

        /// <summary>
        /// Columns are recreated on every clear. The binding paths must match the GridData property
        /// names. The "Button" header is a literal, while the other two headers come from the
        /// language table.
        /// </summary>
        public static void clearGrid()
        {
            gridMap.Items.Clear();
            gridMap.Columns.Clear();

            gridMap.Columns.Add(new DataGridTextColumn()
            {
                Width = 80,
                Header = "Button",
                Binding = new System.Windows.Data.Binding("Button")
            });

            gridMap.Columns.Add(new DataGridTextColumn()
            {
                Width = 200,
                Header = Input.app.lang.get("device"),
                Binding = new System.Windows.Data.Binding("Device")
            });

            gridMap.Columns.Add(new DataGridTextColumn()
            {
                Width = 170,
                Header = Input.app.lang.get("map"),
                Binding = new System.Windows.Data.Binding("Map")
            });
        }

        // Tranlate seemless device name when possible
        private static string translate(string src)
        {
            try
            {
                return app.lang.get(src.ToLower());
            }
            catch { }

            return src;
        }

        // Struct for DataGrid
        public struct GridData
        {
            public string Button { get; set; }
            public string Device { get; set; }
            public string Map { get; set; }
        }
        #endregion

        #region // Variables //
        /// <summary>
        /// These set the sizes of the device and object arrays handed to the core.
        /// </summary>
        private const uint MAX_DEVICE_ELEMENTS = 20;
        private const uint MAX_INPUT_ELEMENTS = 20;
        // Import methods from core and keep them in variables
        private SetHwnd setHwnd;
        private InitInput initInput;
        private GetInputDeviceIdList getInputDeviceIdList;
        private GetInputDeviceName getInputDeviceName;
        private GetInputDevicePort getInputDevicePort;
        private GetInputDeviceObjectIdList getInputDeviceObjectIdList;
        private GetInputDeviceObjectEntry getInputDeviceObjectEntry;
        private UpdateInputMap updateInputMap;
        private ReadInputMap readInputMap;
        private UnmapInput unmapInput;
        private SetInputPort setInputPort;
        private CaptureReady captureReady;
        private IsInputCapturing isInputCapturing;
        private EndInputCapturing endInputCapturing;
        private PollInput pollInput;

        /// <summary>
        /// The controls are shared by every instance and assigned from outside. Only the instance
        /// set by prepare() fills them.
        /// </summary>
        public static ComboBox comboDevices = null;
        public static DataGrid gridMap = null;
        public static Button buttonEmpty = null;
        public static TextBlock textMap = null;
        public static ComboBox comboPort1 = null;
        public static ComboBox comboPort2 = null;

        /// <summary>
        /// The instance that MAP/UNMAP route to. The constructor and a missing DLL reset it to
        /// null.
        /// </summary>
        private static Input inputObject = null;
        /// <summary>
        /// Used for language strings and messages. It is separate from the _app instance field that
        /// supplies the window handle.
        /// </summary>
        public static App app = null;
        #endregion

        #region // System //
        /// <summary>
        /// The numeric values 0, 1 and 2 appear in config keys and are passed to the core, so the
        /// order must not change.
        /// </summary>
        enum Port { System, Port1, Port2 }; // Also defined in the CORE
        struct IObject
        {
            public uint id;
            // entry[0]: An alias of 'input'
            public string button;
        }

        /// <summary>
        /// A value type: copies taken by setGrid, oMap and poll share the iobjectList array but not
        /// the scalar fields.
        /// </summary>
        struct Devices
        {
            public Port port;
            public uint id;
            public string name;
            public IObject[] iobjectList;
            public uint iobjectIndex;
            public uint iobjectCount;
        }

        private string sysName;
        private Config cfg;
        private Cart._System system;
        private App _app;
        private static List<Input> list = null;

        /// <summary>
        /// Non-null while a capture thread exists; the thread clears it itself.
        /// </summary>
        private Thread pollthread;
        /// <summary>
        /// Written by the UI thread and read by the poll thread, hence volatile.
        /// </summary>
        private volatile bool stopPoll;
        private bool coreInit;
        private Devices[] deviceList;
        private uint deviceIndex;
        private uint deviceCount;
        #endregion

        #region // Core //
        #region SMS
        // SMS Core methods
        // -------------------------

        /// <summary> Set the handle of this window </summary>
        [DllImport("SmsCore.dll", EntryPoint = "setHwnd", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsSetHwnd(IntPtr wih);
        /// <summary>
        /// The delegate types mirror the native signatures, so either core's imports can be
        /// assigned to them.
        /// </summary>
        private delegate void SetHwnd(IntPtr wih);

        /// <summary> Initialize the device list </summary>
        [DllImport("SmsCore.dll", EntryPoint = "initInput", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool smsInit();
        /// <summary>
        /// The native function returns a one-byte bool, which is why the import marshals its return
        /// as I1 instead of the default four-byte BOOL.
        /// </summary>
        private delegate bool InitInput();

        // Get stuff from device
        [DllImport("SmsCore.dll", EntryPoint = "getInputDeviceIdList", CallingConvention = CallingConvention.Cdecl)]
        static extern uint smsGetInputDeviceIdList(byte[] deviceIdList);
        /// <summary>
        /// The byte array is passed to native code as a pointer, and the core writes the device ids
        /// into it.
        /// </summary>
        private delegate uint GetInputDeviceIdList(byte[] deviceList);

        [DllImport("SmsCore.dll", EntryPoint = "getInputDeviceName", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsGetInputDeviceName(uint deviceId, byte[] name);
        private delegate void GetInputDeviceName(uint deviceId, byte[] name);

        [DllImport("SmsCore.dll", EntryPoint = "getInputDevicePort", CallingConvention = CallingConvention.Cdecl)]
        static extern Port smsGetInputDevicePort(uint deviceId);
        /// <summary>
        /// The enum crosses the boundary as its underlying int, so it matches the core's numbering.
        /// </summary>
        private delegate Port GetInputDevicePort(uint deviceId);

        [DllImport("SmsCore.dll", EntryPoint = "getInputDeviceObjectIdList", CallingConvention = CallingConvention.Cdecl)]
        static extern uint smsGetInputDeviceObjectIdList(uint deviceId, byte[] iobjectIdList);
        private delegate uint GetInputDeviceObjectIdList(uint deviceId, byte[] iobjectIdList);

        [DllImport("SmsCore.dll", EntryPoint = "getInputDeviceObjectEntry", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsGetInputDeviceObjectEntry(uint deviceId, uint iobjectId, byte[] entry);
        private delegate void GetInputDeviceObjectEntry(uint deviceId, uint iobjectId, byte[] entry);

        [DllImport("SmsCore.dll", EntryPoint = "updateInputMap", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsUpdateInputMap(uint deviceId, uint iobjectId, uint element);
        private delegate void UpdateInputMap(uint deviceId, uint iobjectId, uint element);

        [DllImport("SmsCore.dll", EntryPoint = "readInputMap", CallingConvention = CallingConvention.Cdecl)]
        static extern uint smsReadInputMap(uint deviceId, uint iobjectId);
        private delegate uint ReadInputMap(uint deviceId, uint iobjectId);

        [DllImport("SmsCore.dll", EntryPoint = "unmapInput", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsUnmapInput(uint deviceId);
        private delegate void UnmapInput(uint deviceId);

        [DllImport("SmsCore.dll", EntryPoint = "setInputPort", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsSetInputPort(Port port, uint deviceId);
        private delegate void SetInputPort(Port port, uint deviceId);

        [DllImport("SmsCore.dll", EntryPoint = "captureReady", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsCaptureReady(uint deviceId, uint iobjectId);
        private delegate void CaptureReady(uint deviceId, uint iobjectId);

        [DllImport("SmsCore.dll", EntryPoint = "isInputCapturing", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool smsIsInputCapturing();
        private delegate bool IsInputCapturing();

        [DllImport("SmsCore.dll", EntryPoint = "endInputCapturing", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsEndInputCapturing();
        private delegate void EndInputCapturing();

        [DllImport("SmsCore.dll", EntryPoint = "pollInput", CallingConvention = CallingConvention.Cdecl)]
        static extern void smsPollInput();
        private delegate void PollInput();
        #endregion

        #region SNES
        // SNES
        // -------------------------
        // Core methods
        [DllImport("SnesCore.dll", EntryPoint = "setHwnd", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesSetHwnd(IntPtr wih);

        /// <summary>
        /// The native library is loaded only on the first call, so a missing SnesCore.dll shows up
        /// as the DllNotFoundException that prepare() catches.
        /// </summary>
        [DllImport("SnesCore.dll", EntryPoint = "initInput", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool snesInit();

        [DllImport("SnesCore.dll", EntryPoint = "getInputDeviceIdList", CallingConvention = CallingConvention.Cdecl)]
        static extern uint snesGetInputDeviceIdList(byte[] deviceList);

        [DllImport("SnesCore.dll", EntryPoint = "getInputDeviceName", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesGetInputDeviceName(uint deviceId, byte[] name);

        [DllImport("SnesCore.dll", EntryPoint = "getInputDevicePort", CallingConvention = CallingConvention.Cdecl)]
        static extern Port snesGetInputDevicePort(uint deviceId);

        [DllImport("SnesCore.dll", EntryPoint = "getInputDeviceObjectIdList", CallingConvention = CallingConvention.Cdecl)]
        static extern uint snesGetInputDeviceObjectIdList(uint deviceId, byte[] iobjectIdList);

        [DllImport("SnesCore.dll", EntryPoint = "getInputDeviceObjectEntry", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesGetInputDeviceObjectEntry(uint deviceId, uint iobjectId, byte[] entry);

        [DllImport("SnesCore.dll", EntryPoint = "updateInputMap", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesUpdateInputMap(uint deviceId, uint iobjectId, uint element);

        [DllImport("SnesCore.dll", EntryPoint = "readInputMap", CallingConvention = CallingConvention.Cdecl)]
        static extern uint snesReadInputMap(uint deviceId, uint iobjectId);

        [DllImport("SnesCore.dll", EntryPoint = "unmapInput", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesUnmapInput(uint deviceId);

        [DllImport("SnesCore.dll", EntryPoint = "setInputPort", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesSetInputPort(Port port, uint deviceId);

        [DllImport("SnesCore.dll", EntryPoint = "captureReady", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesCaptureReady(uint deviceId, uint iobjectId);

        [DllImport("SnesCore.dll", EntryPoint = "isInputCapturing", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        static extern bool snesIsInputCapturing();

        [DllImport("SnesCore.dll", EntryPoint = "endInputCapturing", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesEndInputCapturing();

        [DllImport("SnesCore.dll", EntryPoint = "pollInput", CallingConvention = CallingConvention.Cdecl)]
        static extern void snesPollInput();
        #endregion
        #endregion
    }
}
