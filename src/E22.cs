using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace RF_Setting_E22_
{
    /// <summary>
    /// The main window. Its parameter rows are built from Module's tables. Page 0 is Local and page
    /// 1 is Remote, whose Module fields carry the suffix _r.
    /// </summary>
    public class E22 : Form
    {
        public static string deviceModelsType = "";
        internal Module module = new Module();
        internal RingBuff ringBuff = new RingBuff(1024);
        // The defaults are 9600 8N1, the module's setting mode.
        internal SerialPort serialPort = new SerialPort();

        public string[] PortClosed_Text = new string[] { "Open the port first", "请先打开串口" };
        public string[] NoFile_Text = new string[] { "Open a file first", "请先打开文件" };
        public string[] BadFile_Text = new string[] { "Not a parameter file", "不是参数文件" };
        public string[] NoAnswer_Text = new string[] { "Download failed: no answer", "下载失败：无应答" };
        public string[] Done_Text = new string[] { "Download done", "下载完成" };

        /// <summary>
        /// One parameter row: a decimal box (Items null; Addr and Keys span the fields H and L) or a
        /// drop-down list whose English and Chinese items are Items[0] and Items[1].
        /// </summary>
        internal class Row
        {
            public string[] Text;
            public string Field;
            public string[][] Items;
            public Module.TextBoxEnum Box;
            public Control[] Boxes = new Control[2];
            public bool Wide { get { return Box == Module.TextBoxEnum.AddrSet_Order || Box == Module.TextBoxEnum.KeysSet_Order; } }
        }

        internal Row[] rows;
        internal TabControl tabControl;
        internal TabPage LocalTabPage, RemoteTabPage, DownloadTabPage;
        internal ComboBox Port_comboBox, Language_comboBox;
        internal Button SerialCtr_button, Read_button, Write_Param_button, Supported_button, Preset_button;
        internal Button ParmSave_button, selectfile_button, Open_file_button, Ymodem_Down_button;
        internal Label Model_label, Info_label, File_label;
        internal ProgressBar Down_progressBar;
        internal string firmwarePath;
        private Dictionary<Control, string[]> texts = new Dictionary<Control, string[]>();
        private List<byte> rx = new List<byte>();
        private volatile bool downloading;
        private Timer timer = new Timer { Interval = 20 };

        public E22()
        {
            Module m = module;
            rows = new Row[] {
                TextRow(m.Addr_label, "Addr", Module.TextBoxEnum.AddrSet_Order),
                TextRow(m.NETID_label, "NETID", Module.TextBoxEnum.NETIDSet_Order),
                TextRow(m.Channel_label, "Channel", Module.TextBoxEnum.ChannelSet_Order),
                TextRow(m.Keys_label, "Keys", Module.TextBoxEnum.KeysSet_Order),
                ListRow(m.RssiEnable_label, "RSSI", m.RSSI_enum_EN, m.RSSI_enum_CH),
                ListRow(m.ChannelRssi_label, "ChannelRSSI", m.ChannelRSSI_enum_EN, m.ChannelRSSI_enum_CH),
                ListRow(m.Power_mode_label, "Power_mode", m.Power_mode_enum_EN, m.Power_mode_enum_CH),
                ListRow(m.LbtEnable_label, "LBT", m.LBT_enum_EN, m.LBT_enum_CH),
                ListRow(m.WorCycle_label, "WOR", m.WOR_enum, m.WOR_enum),
                ListRow(m.RelayEnable_label, "RelayEnable", m.RelayEnable_enum_EN, m.RelayEnable_enum_CH),
                ListRow(m.TranslateMode_label, "TranslateMode", m.TranslateMode_enum_EN, m.TranslateMode_enum_CH),
                ListRow(m.UartRate_label, "UartRate", m.UartRate_enum, m.UartRate_enum),
                ListRow(m.AirRate_label, "AirRate", m.AirRate_enum, m.AirRate_enum),
                ListRow(m.WorEnable_label, "WorEnable", m.WorEnable_enum_EN, m.WorEnable_enum_CH),
                ListRow(m.PacketLen_label, "PacketLen", m.PacketLen_enum, m.PacketLen_enum),
                ListRow(m.Power_label, "Power", m.Power_enum, m.Power_enum),
                ListRow(m.UartParity_label, "UartParity", m.UartParity_enum, m.UartParity_enum) };

            Text = "RF_Setting_E22";
            ClientSize = new Size(770, 520);
            Port_comboBox = Add(this, new ComboBox(), null, 10, 10, 150);
            Port_comboBox.Items.AddRange(SerialPort.GetPortNames());
            Add(this, SerialCtr_button = new Button(), m.SerialCtr_button_OpenText, 170, 8, 120).Click += SerialCtr_button_Click;
            Language_comboBox = Add(this, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, 650, 10, 110);
            Language_comboBox.Items.AddRange(new object[] { "English", "中文" });

            tabControl = Add(this, new TabControl(), null, 10, 45, 600, 330);
            TabPage[] pages = { LocalTabPage = new TabPage(), RemoteTabPage = new TabPage() };
            for (int page = 0; page < 2; page++)
            {
                Add(tabControl, pages[page], page == 0 ? m.LocalTabPage_text : m.RemoteTabPage_text, 0, 0, 0);
                for (int i = 0; i < rows.Length; i++)
                {
                    Row r = rows[i];
                    int x = 10 + i / 9 * 290, y = 15 + i % 9 * 32;
                    Add(pages[page], new Label(), r.Text, x, y + 3, 90);
                    r.Boxes[page] = Add(pages[page], r.Items == null ? new TextBox() : (Control)new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, null, x + 95, y, 170);
                }
            }
            Add(tabControl, DownloadTabPage = new TabPage(), m.UpDownload, 0, 0, 0);
            Add(DownloadTabPage, Open_file_button = new Button(), m.Open_file_Text, 20, 20, 120).Click += Open_file_button_Click;
            File_label = Add(DownloadTabPage, new Label(), null, 150, 25, 420);
            Add(DownloadTabPage, Ymodem_Down_button = new Button(), m.Ymodem_Down_Text, 20, 60, 120).Click += Ymodem_Down_button_Click;
            Down_progressBar = Add(DownloadTabPage, new ProgressBar(), null, 150, 62, 420);

            Add(this, Read_button = new Button(), m.Read_button_Text, 625, 70, 135).Click += Read_button_Click;
            Add(this, Write_Param_button = new Button(), m.Write_Param_button_Text, 625, 105, 135).Click += Write_Param_button_Click;
            Add(this, Supported_button = new Button(), m.Supported_button_Text, 625, 140, 135).Click += Supported_button_Click;
            Add(this, Preset_button = new Button(), m.Preset_button_Text, 625, 175, 135).Click += Preset_button_Click;
            GroupBox fileSet = Add(this, new GroupBox(), m.TxtSet_Text, 620, 215, 145, 95);
            Add(fileSet, ParmSave_button = new Button(), m.ParmSave_Text, 5, 25, 135).Click += (s, e) =>
            {
                string path = PickFile(new SaveFileDialog { FileName = Properties.Resources.配置 + ".txt" });
                if (path != null) SaveParam(path);
            };
            Add(fileSet, selectfile_button = new Button(), m.selectfile_Text, 5, 60, 135).Click += (s, e) =>
            {
                string path = PickFile(new OpenFileDialog());
                if (path != null) LoadParam(path);
            };
            Model_label = Add(this, new Label(), null, 10, 385, 600);
            Info_label = Add(this, new Label(), null, 10, 410, 750);
            Add(this, new Label(), m.Company_Label, 10, 465, 600);
            Add(this, new Label(), m.Link_Label, 10, 490, 600);

            Language_comboBox.SelectedIndexChanged += (s, e) =>
            {
                module.LanguageFlag = (byte)Language_comboBox.SelectedIndex;
                ApplyLanguage();
            };
            Language_comboBox.SelectedIndex = module.LanguageFlag;
            ShowParam(0);
            ShowParam(1);
            timer.Tick += Timer_Tick;
            timer.Start();
            FormClosed += (s, e) => { timer.Stop(); serialPort.Close(); };
        }

        static Row TextRow(string[] text, string field, Module.TextBoxEnum box)
        {
            return new Row { Text = text, Field = field, Box = box };
        }

        static Row ListRow(string[] text, string field, string[] en, string[] ch)
        {
            return new Row { Text = text, Field = field, Items = new string[][] { en, ch } };
        }

        // Places c on parent; text, if given, is its table of texts indexed by LanguageFlag.
        T Add<T>(Control parent, T c, string[] text, int x, int y, int w, int h = 0) where T : Control
        {
            c.SetBounds(x, y, w, h > 0 ? h : c.Height);
            parent.Controls.Add(c);
            if (text != null) texts[c] = text;
            return c;
        }

        internal Control Box(string field, int page)
        {
            return rows.First(r => r.Field == field).Boxes[page];
        }

        void ApplyLanguage()
        {
            int lan = module.LanguageFlag;
            foreach (KeyValuePair<Control, string[]> t in texts) t.Key.Text = t.Value[lan];
            foreach (Row r in rows.Where(r => r.Items != null))
                foreach (ComboBox c in r.Boxes)
                {
                    int i = c.SelectedIndex;
                    c.Items.Clear();
                    c.Items.AddRange(r.Items[lan]);
                    c.SelectedIndex = i;
                }
        }

        int Page()
        {
            return tabControl.SelectedTab == RemoteTabPage ? 1 : 0;
        }

        // Module keeps the remote twin of each field under the same name with the suffix _r.
        object Get(string field, int page)
        {
            return typeof(Module).GetField(field + (page == 1 ? "_r" : "")).GetValue(module);
        }

        void Set(string field, int page, object value)
        {
            typeof(Module).GetField(field + (page == 1 ? "_r" : "")).SetValue(module, value);
        }

        void Info(string text)
        {
            Info_label.Text = text;
        }

        string PickFile(FileDialog dialog)
        {
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
        }

        // Module's fields into the page's controls.
        void ShowParam(int page)
        {
            foreach (Row r in rows)
                if (r.Items != null)
                    ((ComboBox)r.Boxes[page]).SelectedIndex = (byte)Get(r.Field, page);
                else
                    r.Boxes[page].Text = (r.Wide ? (byte)Get(r.Field + "H", page) << 8 | (byte)Get(r.Field + "L", page) : (byte)Get(r.Field, page)).ToString();
        }

        // The page's controls into Module's fields; a box that is empty or does not fit its field
        // stops at its hint.
        bool ReadParam(int page)
        {
            foreach (Row r in rows)
            {
                if (r.Items != null)
                {
                    Set(r.Field, page, (byte)((ComboBox)r.Boxes[page]).SelectedIndex);
                    continue;
                }
                ushort value;
                if (!ushort.TryParse(r.Boxes[page].Text, out value) || !r.Wide && value > 255)
                {
                    Info(module.EnumStrGet(r.Box, module.LanguageFlag));
                    r.Boxes[page].Focus();
                    return false;
                }
                if (r.Wide)
                {
                    Set(r.Field + "H", page, (byte)(value >> 8));
                    Set(r.Field + "L", page, (byte)value);
                }
                else
                    Set(r.Field, page, (byte)value);
            }
            return true;
        }

        string FrameText(int page)
        {
            return page == 1 ? module.ParamToString_r() : module.ParamToString();
        }

        bool Send(byte[] frame)
        {
            if (!serialPort.IsOpen)
            {
                Info(PortClosed_Text[module.LanguageFlag]);
                return false;
            }
            serialPort.Write(frame, 0, frame.Length);
            return true;
        }

        void SerialCtr_button_Click(object sender, EventArgs e)
        {
            if (serialPort.IsOpen)
                serialPort.Close();
            else
                try
                {
                    serialPort.PortName = Port_comboBox.Text;
                    serialPort.Open();
                    ringBuff.FIFO_Discard_All();
                    rx.Clear();
                }
                catch (Exception ex)
                {
                    Info(ex.Message);
                }
            texts[SerialCtr_button] = serialPort.IsOpen ? module.SerialCtr_button_CloseText : module.SerialCtr_button_OpenText;
            SerialCtr_button.Text = texts[SerialCtr_button][module.LanguageFlag];
        }

        void Read_button_Click(object sender, EventArgs e)
        {
            byte[] prefix = Page() == 1 ? new byte[] { 0xCF, 0xCF } : new byte[0];
            if (Send(prefix.Concat(new byte[] { 0xC1, 0x80, 0x07 }).ToArray()))
                Send(prefix.Concat(new byte[] { 0xC1, 0x00, 0x09 }).ToArray());
        }

        void Write_Param_button_Click(object sender, EventArgs e)
        {
            int page = Page();
            if (!ReadParam(page)) return;
            byte[] frame = new byte[page == 1 ? 14 : 12];
            if (page == 1) module.ConvertByteParamToBuff_r(ref frame);
            else module.ConvertByteParamToBuff(ref frame);
            if (Send(frame)) Info(FrameText(page));
        }

        void Supported_button_Click(object sender, EventArgs e)
        {
            ListBox list = new ListBox { Dock = DockStyle.Fill };
            list.Items.AddRange(module.ModulesType_enum);
            Form form = new Form { Text = Supported_button.Text, ClientSize = new Size(220, 300) };
            form.Controls.Add(list);
            form.Show(this);
        }

        // Factory values: all 0 but 9600bps, WOR cycle 2000ms and the module's own air rate and channel.
        void Preset_button_Click(object sender, EventArgs e)
        {
            int page = Page();
            foreach (Row r in rows)
                if (r.Items != null) ((ComboBox)r.Boxes[page]).SelectedIndex = 0;
                else r.Boxes[page].Text = "0";
            ((ComboBox)Box("UartRate", page)).SelectedIndex = 3;
            ((ComboBox)Box("WOR", page)).SelectedIndex = 3;
            ((ComboBox)Box("AirRate", page)).SelectedIndex = (byte)Get("defAirRate", page);
            Box("Channel", page).Text = Get("defChannel", page).ToString();
            Write_Param_button_Click(sender, e);
        }

        internal void SaveParam(string path)
        {
            int page = Page();
            if (ReadParam(page)) File.WriteAllText(path, FrameText(page));
        }

        // Loads a file that SaveParam wrote on this page back into its controls.
        internal void LoadParam(string path)
        {
            int page = Page();
            byte[] head = page == 1 ? new byte[] { 0xCF, 0xCF, 0xC0, 0x00, 0x09 } : new byte[] { 0xC0, 0x00, 0x09 };
            byte[] frame;
            try
            {
                frame = File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToByte(s, 16)).ToArray();
            }
            catch (Exception)
            {
                frame = new byte[0];
            }
            if (frame.Length != head.Length + 9 || !frame.Take(head.Length).SequenceEqual(head))
            {
                Info(BadFile_Text[module.LanguageFlag]);
                return;
            }
            ShowFrame(frame, page);
        }

        // A frame of parameters (with or without CF CF) into Module's fields and the page's controls.
        void ShowFrame(byte[] frame, int page)
        {
            if (page == 1) module.ConvertBuffToByteParam_r(frame);
            else module.ConvertBuffToByteParam(frame);
            ShowParam(page);
        }

        // Moves what the port has received into the FIFO.
        internal static void PortToFifo(SerialPort port, RingBuff fifo)
        {
            byte[] data = new byte[port.BytesToRead];
            if (data.Length > 0) fifo.FIFO_Write(data, (ushort)port.Read(data, 0, data.Length));
        }

        // Takes the module's answers out of the FIFO by their headers C1 00 09 and C1 80 07, each
        // behind CF CF when it comes from the remote module.
        void Timer_Tick(object sender, EventArgs e)
        {
            if (!serialPort.IsOpen || downloading) return;
            PortToFifo(serialPort, ringBuff);
            byte[] one = new byte[1];
            while (ringBuff.FIFO_Read(ref one, 1) == 1) rx.Add(one[0]);
            for (int i = 0; i + 3 <= rx.Count; i++)
            {
                if (rx[i] != 0xC1 || !(rx[i + 1] == 0x00 && rx[i + 2] == 0x09 || rx[i + 1] == 0x80 && rx[i + 2] == 0x07)) continue;
                int end = i + 3 + rx[i + 2];
                if (rx.Count < end) break;
                int page = i >= 2 && rx[i - 2] == 0xCF && rx[i - 1] == 0xCF ? 1 : 0;
                byte[] frame = rx.GetRange(i - 2 * page, end - i + 2 * page).ToArray();
                rx.RemoveRange(0, end);
                i = -1;
                if (frame[1 + 2 * page] == 0x80)
                    ProductInfo(frame, page);
                else
                    ShowFrame(frame, page);
            }
        }

        // After the header: NameH NameL Version Frequency Power defAirRate defChannel.
        void ProductInfo(byte[] frame, int page)
        {
            int offset = 3 + 2 * page;
            ushort name = (ushort)(frame[offset] << 8 | frame[offset + 1]);
            string version = frame[offset + 2].ToString();
            Set("Name", page, name);
            string[] fields = { "Version", "myFrequency", "myPower", "defAirRate", "defChannel" };
            for (int k = 0; k < fields.Length; k++) Set(fields[k], page, frame[offset + 2 + k]);
            Set("SoftVersion", page, version);
            deviceModelsType = module.GetModelsType(name, frame[offset + 3], frame[offset + 4]);
            Model_label.Text = deviceModelsType + "  V" + version;
        }

        void Open_file_button_Click(object sender, EventArgs e)
        {
            firmwarePath = PickFile(new OpenFileDialog()) ?? firmwarePath;
            File_label.Text = firmwarePath;
        }

        // Sends the file by YMODEM-1K on a worker thread, which reads the port while the timer rests.
        void Ymodem_Down_button_Click(object sender, EventArgs e)
        {
            if (firmwarePath == null)
            {
                Info(NoFile_Text[module.LanguageFlag]);
                return;
            }
            if (!serialPort.IsOpen)
            {
                Info(PortClosed_Text[module.LanguageFlag]);
                return;
            }
            downloading = true;
            Ymodem_Down_button.Enabled = false;
            YModem ymodem = new YModem(serialPort, ringBuff, YModemType.YModem_1K, InitialCrcValue.Zeros);
            string path = firmwarePath;
            new System.Threading.Thread(() =>
            {
                string result;
                try
                {
                    result = (ymodem.Send(path, p => BeginInvoke((Action)(() => Down_progressBar.Value = p))) ? Done_Text : NoAnswer_Text)[module.LanguageFlag];
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
                BeginInvoke((Action)(() =>
                {
                    downloading = false;
                    Ymodem_Down_button.Enabled = true;
                    Info(result);
                }));
            }) { IsBackground = true }.Start();
        }
    }
}
