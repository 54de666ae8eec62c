/*
 * Builds a fixed-size Windows form with one combo box per row of the static settings table, and
 * moves those values between the screen, a DataBase buffer, files and the unit over a serial port.
 * ReadItems copies buffer values onto the screen and WriteItems copies them back, so every write
 * or save calls WriteItems first and every successful load ends with ReadItems. Unit reads and
 * writes walk banks A and B in steps of 16 addresses and stop at the first failed call. Test
 * controls send one command byte or read test registers, and closing the form closes the selected
 * port.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Config
{
    public class MainForm : System.Windows.Forms.Form
    {
        // 設定項目: 項目, 名称, バンク, アドレス, 長さ, 選択肢
        class Setting
        {
            public e_item item;
            public string name;
            public e_bank bank;
            public Int32 adr;
            public Int32 length;
            public string[] choices;

            public Setting(e_item item, string name, e_bank bank, Int32 adr, Int32 length, string[] choices)
            {
                this.item = item;
                this.name = name;
                this.bank = bank;
                this.adr = adr;
                this.length = length;
                this.choices = choices;
            }
        }

        /// <summary>
        /// Row order sets the screen order and the index into items, so items[i] always pairs with
        /// settings[i]; Numbers("未設定", 255) gives 256 choices, the word followed by "1" to "255".
        /// </summary>
        static readonly Setting[] settings =
        {
            new Setting(e_item.IT_PS_KEY, "PSキー", e_bank.BLOCK_BANK_A, 0x00, 1, Numbers("未設定", 255)),
            new Setting(e_item.IT_LINK_KEY, "リンクキー", e_bank.BLOCK_BANK_A, 0x01, 1, Numbers("無し", 255)),
            new Setting(e_item.IT_CHANNEL, "チャンネル", e_bank.BLOCK_BANK_B, 0x00, 1, Numbers(null, 16)),
            new Setting(e_item.IT_BAND, "バンド", e_bank.BLOCK_BANK_B, 0x01, 1, Numbers(null, 16)),
            new Setting(e_item.IT_QT_LAT, "QT_LAT", e_bank.BLOCK_BANK_A, 0x02, 2,
                new string[] { "未使用", "2秒", "3秒", "4秒", "5秒", "6秒", "7秒", "8秒", "9秒", "10秒" }),
            new Setting(e_item.IT_TraffipEvt, "TraffipEvt", e_bank.BLOCK_BANK_A, 0x04, 1,
                new string[] { "チャンネル選択", "マイク感度切替", "VOX切替", "VOX感度切替", "送信保持切替", "中継通話切替", "未使用" }),
            new Setting(e_item.IT_SpeakerMute, "スピーカーミュート", e_bank.BLOCK_BANK_A, 0x05, 1, new string[] { "解除", "設定" }),
            new Setting(e_item.IT_SPK_VOLUME, "スピーカー音量", e_bank.BLOCK_BANK_A, 0x06, 1, Numbers(null, 16)),
            new Setting(e_item.IT_VOX_Level, "VOXレベル", e_bank.BLOCK_BANK_A, 0x07, 1, new string[] { "低", "高" }),
            new Setting(e_item.IT_VoxFuncEnb, "VOX機能", e_bank.BLOCK_BANK_A, 0x08, 1, new string[] { "FALSE", "TRUE" }),
            new Setting(e_item.IT_PermanentPairEnb, "常時ペアリング", e_bank.BLOCK_BANK_A, 0x09, 1, new string[] { "解除", "設定" }),
        };

        // 本体と読み書きするブロック: バンクA 0x00～0x4F, バンクB 0x00～0x0F
        static readonly e_bank[] flashBanks = { e_bank.BLOCK_BANK_A, e_bank.BLOCK_BANK_B };
        /// <summary>
        /// Paired by index with flashBanks: 0x50 makes the loops visit offsets 0x00, 0x10 through
        /// 0x40 (five blocks) in bank A, and 0x10 a single block at 0x00 in bank B.
        /// </summary>
        static readonly Int32[] flashSizes = { 0x50, 0x10 };

        internal uart serial;
        DataBase database;
        Test test;

        internal System.Windows.Forms.ComboBox portName;
        internal System.Windows.Forms.ComboBox[] items;
        internal System.Windows.Forms.NumericUpDown command;
        internal System.Windows.Forms.NumericUpDown address;
        internal System.Windows.Forms.TextBox testRegs;
        internal System.Windows.Forms.TextBox singleReg;
        private System.Windows.Forms.Button save;

        public MainForm()
        {
            serial = new uart();
            database = new DataBase();
            test = new Test();
            InitializeComponent();

            // The port list is read once; if GetPortName returns null or an empty list, portName
            // stays empty and every unit call receives an empty port name.
            string[] ports = serial.GetPortName();
            if (ports != null)
            {
                portName.Items.AddRange(ports);
            }
            if (portName.Items.Count > 0)
            {
                portName.SelectedIndex = 0;
            }
            // Loads whatever a new DataBase holds; a value missing from a box's list leaves the
            // index 0 chosen in InitializeComponent.
            ReadItems();
        }

        /// <summary>
        /// Optional leading word, then "1" up to last; Numbers(null, 16) yields 16 entries, so
        /// index 0 is "1" rather than a word.
        /// </summary>
        static string[] Numbers(string none, int last)
        {
            List<string> list = new List<string>();

            if (none != null)
            {
                list.Add(none);
            }
            for (int i = 1; i <= last; i++)
            {
                list.Add(i.ToString());
            }
            return(list.ToArray());
        }

        private void AddLabel(string text, int x, int y)
        {
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();

            label.AutoSize = true;
            // Shifted 3 pixels below controls placed at the same y.
            label.Location = new System.Drawing.Point(x, y + 3);
            label.Text = text;
            this.Controls.Add(label);
        }

        private System.Windows.Forms.Button AddButton(string text, int x, int y, System.EventHandler click)
        {
            System.Windows.Forms.Button button = new System.Windows.Forms.Button();

            button.Location = new System.Drawing.Point(x, y);
            button.Size = new System.Drawing.Size(110, 23);
            button.Text = text;
            button.Click += click;
            this.Controls.Add(button);
            return(button);
        }

        private System.Windows.Forms.NumericUpDown AddHex(int x, int y, int minimum, int maximum)
        {
            System.Windows.Forms.NumericUpDown hex = new System.Windows.Forms.NumericUpDown();

            // Shown and typed in hex, but Value is still an ordinary number that handlers convert
            // and format themselves.
            hex.Hexadecimal = true;
            hex.Minimum = minimum;
            hex.Maximum = maximum;
            hex.Location = new System.Drawing.Point(x, y);
            hex.Size = new System.Drawing.Size(60, 19);
            this.Controls.Add(hex);
            return(hex);
        }

        private System.Windows.Forms.TextBox AddText(int x, int y, int width)
        {
            System.Windows.Forms.TextBox text = new System.Windows.Forms.TextBox();

            // Output only; handlers fill it after a successful read.
            text.ReadOnly = true;
            text.Location = new System.Drawing.Point(x, y);
            text.Size = new System.Drawing.Size(width, 19);
            this.Controls.Add(text);
            return(text);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // COMポート
            // 
            AddLabel("COMポート", 12, 12);
            this.portName = new System.Windows.Forms.ComboBox();
            this.portName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.portName.Location = new System.Drawing.Point(130, 12);
            this.portName.Size = new System.Drawing.Size(150, 20);
            this.Controls.Add(this.portName);
            // 
            // 設定項目
            // 
            this.items = new System.Windows.Forms.ComboBox[settings.Length];
            for (int i = 0; i < settings.Length; i++)
            {
                AddLabel(settings[i].name, 12, 50 + i * 26);
                this.items[i] = new System.Windows.Forms.ComboBox();
                this.items[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.items[i].Location = new System.Drawing.Point(130, 50 + i * 26);
                this.items[i].Size = new System.Drawing.Size(150, 20);
                this.items[i].Items.AddRange(settings[i].choices);
                this.items[i].SelectedIndex = 0;
                this.Controls.Add(this.items[i]);
            }
            // 
            // 本体・ファイル
            // 
            AddButton("読込", 310, 12, new System.EventHandler(this.read_Click));
            AddButton("書込", 430, 12, new System.EventHandler(this.write_Click));
            AddButton("開く", 310, 50, new System.EventHandler(this.open_Click));
            this.save = AddButton("上書き保存", 310, 76, new System.EventHandler(this.save_Click));
            this.save.Enabled = false;
            AddButton("名前を付けて保存", 430, 76, new System.EventHandler(this.saveAs_Click));
            // 
            // テスト
            // 
            AddLabel("テストコマンド", 310, 128);
            this.command = AddHex(400, 128, 0x00, 0xFF);
            AddButton("送信", 470, 128, new System.EventHandler(this.command_Click));
            AddButton("テストレジスタ読込", 310, 160, new System.EventHandler(this.testReg_Click));
            this.testRegs = AddText(310, 190, 340);
            AddLabel("アドレス", 310, 230);
            this.address = AddHex(400, 230, 0x1000, 0x102F);
            AddButton("1バイト読込", 470, 230, new System.EventHandler(this.single_Click));
            this.singleReg = AddText(400, 260, 60);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(670, 346);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "P1500 Configuration Tool";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // 設定値 → 画面
        private void ReadItems()
        {
            for (int i = 0; i < settings.Length; i++)
            {
                // Matches the returned text against the box's choices; a string not in the list
                // gives -1 and the selection is left as it was.
                int index = items[i].Items.IndexOf(database.ReadItem(settings[i].item, settings[i].bank, settings[i].adr, settings[i].length));
                if (index >= 0)
                {
                    items[i].SelectedIndex = index;
                }
            }
        }

        // 画面 → 設定値
        private void WriteItems()
        {
            for (int i = 0; i < settings.Length; i++)
            {
                // Passes the displayed text, not the index, so the stored value is derived from
                // the choice word.
                database.WriteItem(settings[i].item, settings[i].bank, settings[i].adr, items[i].Text);
            }
        }

        internal void read_Click(object sender, System.EventArgs e)
        {
            for (int b = 0; b < flashBanks.Length; b++)
            {
                for (Int32 adr = 0; adr < flashSizes[b]; adr += 16)
                {
                    // A failed block ends the read before ReadItems, so the screen keeps its
                    // previous values.
                    if (false == database.ReadFlash(flashBanks[b], adr, portName.Text, serial))
                    {
                        return;
                    }
                }
            }
            ReadItems();
        }

        internal void write_Click(object sender, System.EventArgs e)
        {
            // Screen values enter the buffer before any block is sent, so the unit receives what
            // is displayed.
            WriteItems();
            for (int b = 0; b < flashBanks.Length; b++)
            {
                // Each bank is initialised once before its blocks; any failure ends the whole
                // write, leaving later blocks and banks unsent.
                if (false == database.InitFlash(flashBanks[b], portName.Text, serial))
                {
                    return;
                }
                for (Int32 adr = 0; adr < flashSizes[b]; adr += 16)
                {
                    if (false == database.WriteFlash(flashBanks[b], adr, portName.Text, serial))
                    {
                        return;
                    }
                }
            }
        }

        private void open_Click(object sender, System.EventArgs e)
        {
            if (database.FileOpen())
            {
                ReadItems();
                save.Enabled = true;
            }
        }

        private void save_Click(object sender, System.EventArgs e)
        {
            WriteItems();
            database.SaveFile();
        }

        private void saveAs_Click(object sender, System.EventArgs e)
        {
            WriteItems();
            if (database.SaveAsFile())
            {
                save.Enabled = true;
            }
        }

        internal void command_Click(object sender, System.EventArgs e)
        {
            // Sent as two uppercase hex digits, so 0x5A becomes "5A".
            test.TestCommand(((int)command.Value).ToString("X2"), portName.Text, serial);
        }

        internal void testReg_Click(object sender, System.EventArgs e)
        {
            if (test.ReadTestReg(portName.Text, serial))
            {
                // Joins 16 entries of TestReg from index 32, which by single_Click's adr - 0x1000
                // indexing are registers 0x1020–0x102F.
                testRegs.Text = string.Join(" ", test.TestReg, 32, 16);
            }
        }

        internal void single_Click(object sender, System.EventArgs e)
        {
            Int32 adr = (Int32)address.Value;

            if (test.ReadTestRegSingle(adr, portName.Text, serial))
            {
                // TestReg is indexed from 0x1000, so address 0x1005 shows entry 5.
                singleReg.Text = test.TestReg[adr - 0x1000];
            }
        }

        private void MainForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Closes the port named by the current selection.
            serial.PortClose(portName.Text);
        }
    }
}
