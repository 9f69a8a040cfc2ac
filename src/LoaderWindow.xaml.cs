/*
 * Dialog for picking one or two cartridge image paths before a combined load. prepare fills slot A
 * and sets the layout for the chosen Type, select fills either slot box from a file dialog, and
 * load passes both box texts and the stored type to the application, so prepare must run before
 * load. Button captions come from Language, while titles stay fixed English.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaroLor
{

    using Microsoft.Win32;

    public partial class LoaderWindow : Window
    {

        App app;

        MainWindow parentWindow;

        /// <summary>
        /// Kind of combined load; it picks the title and Slot B visibility in prepare and is passed
        /// unchanged to loadFromLoaderGui.
        /// </summary>
        public enum Type
        {
            SUFAMI_TURBO,
            BSX,
            BSX_SLOTTED
        }

        Type type;

        Language lang;

        Config cfg;

        public LoaderWindow(MainWindow parentWindow, App app, Language lang, Config cfg)
        {
            InitializeComponent();
            this.parentWindow = parentWindow;
            this.cfg = cfg;
            this.lang = lang;
            this.app = app;
            // Language.get throws for a missing key, so construction fails if any of the four
            // captions is absent.
            this.translate();
        }

        public void translate()
        {

            SlotASelect.Content = lang.get("select");
            SlotBSelect.Content = lang.get("select");
            OKButton.Content = lang.get("ok");
            CancelButton.Content = lang.get("cancel");

        }

        void unpauseEmulation(object sender, System.EventArgs e)
        {
            // Forwards the event unchanged to the parent window's state-change handler.
            parentWindow._StateChanged(sender, e);
        }

        /// <summary>
        /// Slot B fields are hidden for both BSX types and shown again for a Sufami Turbo load.
        /// </summary>
        public void prepare(string fn, Type type)
        {
            SlotABox.Text = fn;
            // Slot B is cleared on every prepare because load always sends its text, even when the
            // box is hidden.
            SlotBBox.Text = "";
            this.type = type;

            switch (type)
            {
                case Type.SUFAMI_TURBO:
                    Window.Title = "Sufami Turbo Cart Loader";
                    SlotBTxt.Text = "Slot B";
                    SlotBTxt.Visibility = Visibility.Visible;
                    SlotBBox.Visibility = Visibility.Visible;
                    SlotBSelect.Visibility = Visibility.Visible;
                    break;
                case Type.BSX:
                    Window.Title = "BSX Cart Loader";
                    SlotBTxt.Visibility = Visibility.Hidden;
                    SlotBBox.Visibility = Visibility.Hidden;
                    SlotBSelect.Visibility = Visibility.Hidden;
                    break;
                case Type.BSX_SLOTTED:
                    Window.Title = "BSX Slotted Cart Loader";
                    SlotBTxt.Visibility = Visibility.Hidden;
                    SlotBBox.Visibility = Visibility.Hidden;
                    SlotBSelect.Visibility = Visibility.Hidden;
                    break;
            }

        }

        void load(object sender, RoutedEventArgs e)
        {
            app.loadFromLoaderGui(SlotABox.Text, SlotBBox.Text, type);
        }

        void cancel(object sender, RoutedEventArgs e)
        {
            this.parentWindow.closeLoaderGui();
        }

        void select(object sender, RoutedEventArgs e)
        {

            OpenFileDialog open = new OpenFileDialog();
            open.DefaultExt = ".smc";
            open.InitialDirectory = cfg.get<string>("snes_path_rom");
            open.Filter = "all (*.*) | *.*|SNES (.smc .sfc .swc .fig .bs .st .rar .zip .7z .gz .bz2 .arj .tar) | *.smc; *.sfc; *.swc; *.fig; *.bs; *.st; *.rar; *.zip; *.7z; *.gz; *.bz2; *.arj; *.tar";
            bool? result = false;
            try
            {
                // If showing the dialog throws, it is retried once from the application directory;
                // a second exception propagates.
                result = open.ShowDialog();
            }
            catch
            {
                open.InitialDirectory = App.APP_DIR;
                result = open.ShowDialog();
            }

            // ShowDialog returns a nullable bool, so only an explicit true counts; cancelling
            // leaves both boxes unchanged.
            if (result == true)
            {
                // One handler serves both select buttons; the sender's name picks the box, and any
                // other name is ignored.
                string name = ((Button)sender).Name;
                switch (name)
                {
                    case "SlotASelect":
                        SlotABox.Text = open.FileName;
                        break;
                    case "SlotBSelect":
                        SlotBBox.Text = open.FileName;
                        break;
                }
            }

        }

    }

}
