/*
 * Keeps an in-memory copy of four device memory banks, one array entry per byte, each entry a
 * two-character hexadecimal string, and moves that copy between the device, the UI and CSV files.
 * ReadFlash and WriteFlash exchange a bank with the device through the uart object, and each
 * ReadFlash call fills 16 entries. ReadItem and WriteItem convert single settings between the
 * stored hex text and display strings. FileOpen, SaveAsFile and SaveFile keep bank A entries 0–79
 * and bank B entries 0–3 in a Shift-JIS CSV file. All of these methods pick their working array
 * from the e_bank value, so they share the same four arrays.
 */
using System;
using System.Windows.Forms;  //MessageBox使用
using System.IO;

namespace Config
{
    class DataBase
    {
        /// <summary>
        /// Each bank array has 1024 entries. Each entry holds one byte as hex text such as "FF" or
        /// "0A", which is the form ReadItem parses and WriteItem and ReadFlash produce.
        /// </summary>
        string[] FlashBlockA;
        string[] FlashBlockB;
        string[] FlashBlockC;
        string[] FlashBlockD;

        /// <summary>
        /// Path of the current CSV file. FileOpen and SaveAsFile set it, and SaveFile reuses it
        /// without asking.
        /// </summary>
        string FileName;

        /// <summary>
        /// Gives every entry of every bank the value "FF", except bank B entry 0, which starts as
        /// "00". An image that was never read or loaded can therefore still be decoded and saved.
        /// </summary>
        public DataBase()
        {
            FlashBlockA = new string[1024];
            FlashBlockB = new string[1024];
            FlashBlockC = new string[1024];
            FlashBlockD = new string[1024];

            for (int i = 0; i < 1024; i++)
            {
                FlashBlockA[i] = "FF";
            }
            FlashBlockB[0] = "00";
            for (int i = 1; i < 1024; i++)
            {
                FlashBlockB[i] = "FF";
            }
            for (int i = 0; i < 1024; i++)
            {
                FlashBlockC[i] = "FF";
            }
            for (int i = 0; i < 1024; i++)
            {
                FlashBlockD[i] = "FF";
            }
        }

        /// <summary>
        /// Passes the whole 1024-entry array of the chosen bank to uart.BlockWrite, together with
        /// the start address. How many entries are sent from adr is decided inside BlockWrite.
        /// Returns false exactly when BlockWrite reports failure.
        /// </summary>
        public bool WriteFlash(e_bank bank,Int32 adr,string portname,uart serial_port)
        {
            string[] FlashBlock = null;
            switch(bank)
            {
                case e_bank.BLOCK_BANK_A:
                    FlashBlock = FlashBlockA;
                    break;

                case e_bank.BLOCK_BANK_B:
                    FlashBlock = FlashBlockB;
                    break;

                case e_bank.BLOCK_BANK_C:
                    FlashBlock = FlashBlockC;
                    break;

                case e_bank.BLOCK_BANK_D:
                    FlashBlock = FlashBlockD;
                    break;
            }
            if(false == serial_port.BlockWrite(FlashBlock,bank,adr,portname))
            {
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Asks the device for the block at adr of the chosen bank. On success it decodes 16 bytes
        /// from the reply into entries adr through adr+15 of that bank, so adr+15 must stay below
        /// 1024. When BlockRead fails it returns false and leaves the array unchanged.
        /// </summary>
        public bool ReadFlash(e_bank bank,Int32 adr,string portname,uart serial_port)
        {
            bool result = true;
            int i, j;
            string tmp = null;
            string[] FlashBlock = null;

            switch(bank)
            {
                case e_bank.BLOCK_BANK_A:
                    FlashBlock = FlashBlockA;
                    break;

                case e_bank.BLOCK_BANK_B:
                    FlashBlock = FlashBlockB;
                    break;

                case e_bank.BLOCK_BANK_C:
                    FlashBlock = FlashBlockC;
                    break;

                case e_bank.BLOCK_BANK_D:
                    FlashBlock = FlashBlockD;
                    break;
            }

            if(true == serial_port.BlockRead(bank,adr,portname))
            {
                int cnt_p1 = 0; //コピー先アドレスカウンタ用	
                // Reply characters 3 to 34 hold 16 bytes as pairs of ASCII hex digits, high digit
                // first. i steps by 2 across these 32 characters, while cnt_p1 counts the bytes.
                for(i = 0; i < 32; i += 2)
                {
                    // A character above 0x40 is a letter, and its low nibble plus 9 gives its
                    // value ('A' = 0x41 gives 1 + 9 = 10). A digit '0'–'9' (0x30–0x39) gives its
                    // value from the low nibble alone. Example: "3F" gives 3 * 16 + (6 + 9) = 63.
                    if(serial_port.rx_buff[i + 3] > 0x40) // 0A以上はアルファベット
                    {
                        j = ((serial_port.rx_buff[i + 3] & 0x0f) + 9) * 16; // 3バイトめ
                    }
                    else // 0A未満は数字
                    {
                        j = (serial_port.rx_buff[i + 3] & 0x0f) * 16;  // 3バイトめ
                    }

                    if(serial_port.rx_buff[i + 4] > 0x40) // 0A以上はアルファベット
                    {
                        j = j + ((serial_port.rx_buff[i + 4] & 0x0f) + 9);  // 4バイトめ
                    }
                    else // 0A未満は数字
                    {
                        j = j + (serial_port.rx_buff[i + 4] & 0x0f);  // 4バイトめ
                    }
                    // Re-encodes the value as uppercase hex and pads it to two characters, for
                    // example 10 → "A" → "0A". A lowercase reply such as "a" (0x61, gives 1 + 9 =
                    // 10) therefore also ends up as "0A".
                    tmp = j.ToString("X");
                    if(tmp.Length == 1)
                    {
                        tmp = "0" + tmp;
                    }
                    FlashBlock[adr + cnt_p1] = tmp;
                    cnt_p1++;
                }
            }
            else
            {
                result = false;
            }
            return(result);
        }

        /// <summary>
        /// Sends the bank's two-character code ("EA" to "ED") as a single-byte write to address
        /// 0x1000 of the test area. Test.TestCommand writes its command through that same address.
        /// The local arrays are not touched.
        /// </summary>
        public bool InitFlash(e_bank bank,string portname,uart serial_port)
        {
            string buff = null;

            switch (bank)
            {
                case e_bank.BLOCK_BANK_A:
                    buff = "EA";
                    break;
                case e_bank.BLOCK_BANK_B:
                    buff = "EB";
                    break;
                case e_bank.BLOCK_BANK_C:
                    buff = "EC";
                    break;
                case e_bank.BLOCK_BANK_D:
                    buff = "ED";
                    break;
            }
            if(false == serial_port.ByteWrite(buff,e_bank.BLOCK_TEST,0x1000,portname)) // readはBANKありでも
            {
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Decodes one setting from the local copy of a bank. It first copies length entries from
        /// adr into an 8-entry buffer, so length may be at most 8; the cases then read only entries
        /// 0 and 1. It returns the display string that WriteItem accepts back, or null for an item
        /// with no case below.
        /// </summary>
        public string ReadItem(e_item item,e_bank bank,Int32 adr,Int32 length)
        {
            string result = null;
            int i;
            int j;
            string[] item_data = null;
            string[] FlashBlock = null;
            string work = null;

            item_data = new string[8];

            switch (bank)
            {
                case e_bank.BLOCK_BANK_A:
                    FlashBlock = FlashBlockA;
                    break;
                case e_bank.BLOCK_BANK_B:
                    FlashBlock = FlashBlockB;
                    break;
                case e_bank.BLOCK_BANK_C:
                    FlashBlock = FlashBlockC;
                    break;
                case e_bank.BLOCK_BANK_D:
                    FlashBlock = FlashBlockD;
                    break;
            }

            for(i = 0; i < length; i++)
            {
                item_data[i] = FlashBlock[adr + i];
            }
            switch(item)
            {
                case e_item.IT_PS_KEY:
                    if(item_data[0] == "00") // ストレージに格納されていない場合
                    {
                        result = "未設定";
                    }
                    else
                    {
                        // Shows the stored hex byte as decimal text, for example "1A" → "26".
                        j = Convert.ToInt32(item_data[0],16);
                        result = j.ToString();
                    }
                    break;

                case e_item.IT_LINK_KEY:
                    if(item_data[0] == "00") // ストレージに格納されていない場合
                    {
                        result = "無し";
                    }
                    else
                    {
                        j = Convert.ToInt32(item_data[0],16);
                        result = j.ToString();
                    }
                    break;

                case e_item.IT_CHANNEL:
                    // Uses only the second character of the entry, which gives 0–15, and adds 1
                    // for display. Example: "0A" → 'A' → 10 → "11". The first character is
                    // ignored.
                    work = Convert.ToString(item_data[0][1]);
                    j = Convert.ToInt32(work,16) + 1;
                    result = j.ToString();
                    break;

                // Decoded with the same single-digit rule as the channel.
                case e_item.IT_BAND:
                    work = Convert.ToString(item_data[0][1]);
                    j = Convert.ToInt32(work,16) + 1;
                    result = j.ToString();
                    break;
                
                case e_item.IT_QT_LAT:
                    // The value spans two entries stored low byte first, so the entry at adr+1 is
                    // placed in front. Example: "90" at adr and "01" at adr+1 give 0x0190 = 400,
                    // shown as "2秒". The table rises by 0xC8 (200) per second from 2 to 10, and
                    // any value outside it reads as "未使用".
                    j = Convert.ToInt32(item_data[1] + item_data[0],16);
                    switch (j)
                    {
                        case 0x00:
                            result = "未使用";
                            break;
                        case 0x190:
                            result = "2秒";
                            break;
                        case 0x258:
                            result = "3秒";
                            break;
                        case 0x320:
                            result = "4秒";
                            break;
                        case 0x3E8:
                            result = "5秒";
                            break;
                        case 0x4B0:
                            result = "6秒";
                            break;
                        case 0x578:
                            result = "7秒";
                            break;
                        case 0x640:
                            result = "8秒";
                            break;
                        case 0x708:
                            result = "9秒";
                            break;
                        case 0x7D0:
                            result = "10秒";
                            break;
                        default:
                            result = "未使用";
                            break;
                    }
                    break;

                // Codes "00"–"05" map to the six function names. "06" and every other value,
                // including the "FF" that WriteItem stores for unknown text, read as "未使用".
                case e_item.IT_TraffipEvt:
                    if(item_data[0] == "00")
                    {
                        result = "チャンネル選択";
                    }
                    else if(item_data[0] == "01")
                    {
                        result = "マイク感度切替";
                    }
                    else if(item_data[0] == "02")
                    {
                        result = "VOX切替";
                    }
                    else if(item_data[0] == "03")
                    {
                        result = "VOX感度切替";
                    }
                    else if(item_data[0] == "04")
                    {
                        result = "送信保持切替";
                    }
                    else if(item_data[0] == "05")
                    {
                        result = "中継通話切替";
                    }
                    else if(item_data[0] == "06")
                    {
                        result = "未使用";
                    }
                    else
                    {
                        result = "未使用";
                    }
                    break;

                // Only "01" reads as "設定". Any other value, including the "FF" of the initial
                // image, reads as "解除".
                case e_item.IT_SpeakerMute:
                    if(item_data[0] == "00")
                    {
                        result = "解除";
                    }
                    else if(item_data[0] == "01")
                    {
                        result = "設定";
                    }
                    else
                    {
                        result = "解除";
                    }
                    break;

                case e_item.IT_SPK_VOLUME:
                    // The whole byte plus 1, so a stored "00" shows as 1 and "0F" as 16.
                    j = Convert.ToInt32(item_data[0],16) + 1;
                    result = j.ToString();
                    break;

                // Only "01" reads as "高"; every other value reads as "低".
                case e_item.IT_VOX_Level:
                    if(item_data[0] == "00")
                    {
                        result = "低";
                    }
                    else if(item_data[0] == "01")
                    {
                        result = "高";
                    }
                    else
                    {
                        result = "低";
                    }
                    break;

                case e_item.IT_VoxFuncEnb:
                    if(item_data[0] == "00")
                    {
                        result = "FALSE";
                    }
                    else if(item_data[0] == "01")
                    {
                        result = "TRUE";
                    }
                    else
                    {
                        result = "FALSE";
                    }
                    break;

                // The polarity is inverted here: "00" means "設定", while "FF" and every other value
                // mean "解除". The initial all-"FF" image therefore reads as "解除".
                case e_item.IT_PermanentPairEnb:
                    if(item_data[0] == "FF")
                    {
                        result = "解除";
                    }
                    else if(item_data[0] == "00")
                    {
                        result = "設定";
                    }
                    else
                    {
                        result = "解除";
                    }
                    break;

            }
            return(result);
        }

        /// <summary>
        /// Encodes a display string from ReadItem back into the local bank copy; nothing goes to
        /// the device until WriteFlash. Most cases build a two-character string in sum_buff, and
        /// the last statement stores it at adr. The quiet-time case stores two entries and returns
        /// early. The channel/band case first stores its value and then redirects adr, so the last
        /// statement writes a checksum.
        /// </summary>
        public void WriteItem(e_item item,e_bank bank,Int32 adr,string data)
        {
            string sum_buff = null;
            string tmp = null;
            int j;
            string work = null;
            string[] FlashBlock = null;

            switch (bank)
            {
                case e_bank.BLOCK_BANK_A:
                    FlashBlock = FlashBlockA;
                    break;
                case e_bank.BLOCK_BANK_B:
                    FlashBlock = FlashBlockB;
                    break;
                case e_bank.BLOCK_BANK_C:
                    FlashBlock = FlashBlockC;
                    break;
                case e_bank.BLOCK_BANK_D:
                    FlashBlock = FlashBlockD;
                    break;
            }

            switch (item)
            {
                case e_item.IT_PS_KEY:
                    if(data == "未設定") // ストレージに格納されていない場合
                    {
                        sum_buff = "00";
                    }
                    else
                    {
                        // Parses decimal text and writes it as hex padded to two characters, for
                        // example "26" → "1A".
                        j = Convert.ToInt32(data);
                        work = j.ToString("X");
                        if(work.Length == 1)
                        {
                            sum_buff = '0' + work;
                        }
                        else
                        {
                            sum_buff = work;
                        }
                    }
                    break;

                case e_item.IT_LINK_KEY:
                    if(data == "無し") // ストレージに格納されていない場合
                    {
                        sum_buff = "00";
                    }
                    else
                    {
                        j = Convert.ToInt32(data);
                        work = j.ToString("X");
                        if(work.Length == 1)
                        {
                            sum_buff = '0' + work;
                        }
                        else
                        {
                            sum_buff = work;
                        }
                    }
                    break;

                case e_item.IT_CHANNEL:
                case e_item.IT_BAND:
                    // Reverses ReadItem: display 1–16 becomes 0–15, and the '0' prefix gives "00"
                    // to "0F". Only that range produces two characters.
                    j = Convert.ToInt32(data) - 1;
                    work = j.ToString("X");
                    sum_buff = '0' + work;
                    // The new value has to be stored before the sum is taken, because the sum
                    // reads entries 0 to 2 of the bank whatever adr is.
                    FlashBlock[adr] = sum_buff;
                    j = Convert.ToInt32(FlashBlock[0],16);
                    j = j + Convert.ToInt32(FlashBlock[1],16);
                    j = j + Convert.ToInt32(FlashBlock[2],16);
                    // The checksum is the bitwise complement of the sum of entries 0–2, cut to one
                    // byte. Example: "00" + "05" + "02" = 7, ~7 = -8, and (byte) gives 0xF8 →
                    // "F8".
                    j = ~j;
                    sum_buff = ((byte)j).ToString("X");
                    if(sum_buff.Length == 1)
                    {
                        sum_buff = '0' + sum_buff;
                    }
                    // Sends the common store after the switch to entry 3, so the checksum always
                    // goes to entry 3.
                    adr = 3;
                    break;

                case e_item.IT_QT_LAT:
                    // Each duration is written low byte first, reversing ReadItem's table.
                    // Example: "5秒" is 0x03E8, so "E8" goes to adr and "03" to adr+1.
                    if (data == "未使用")
                    {
                        tmp = "00";
                        work = "00";
                    }
                    else if (data == "2秒")
                    {
                        tmp = "90";
                        work = "01";
                    }
                    else if (data == "3秒")
                    {
                        tmp = "58";
                        work = "02";
                    }
                    else if (data == "4秒")
                    {
                        tmp = "20";
                        work = "03";
                    }
                    else if (data == "5秒")
                    {
                        tmp = "E8";
                        work = "03";
                    }
                    else if (data == "6秒")
                    {
                        tmp = "B0";
                        work = "04";
                    }
                    else if (data == "7秒")
                    {
                        tmp = "78";
                        work = "05";
                    }
                    else if (data == "8秒")
                    {
                        tmp = "40";
                        work = "06";
                    }
                    else if (data == "9秒")
                    {
                        tmp = "08";
                        work = "07";
                    }
                    else if (data == "10秒")
                    {
                        tmp = "D0";
                        work = "07";
                    }
                    FlashBlock[adr] = tmp;
                    FlashBlock[adr + 1] = work;
                    // Returns here so that the common store at the end does not overwrite entry
                    // adr with sum_buff, which this case never sets.
                    return;

                case e_item.IT_TraffipEvt:
                    if(data == "チャンネル選択")
                    {
                        sum_buff = "00";
                    }
                    else if(data == "マイク感度切替")
                    {
                        sum_buff = "01";
                    }
                    else if(data == "VOX切替")
                    {
                        sum_buff = "02";
                    }
                    else if(data == "VOX感度切替")
                    {
                        sum_buff = "03";
                    }
                    else if(data == "送信保持切替")
                    {
                        sum_buff = "04";
                    }
                    else if(data == "中継通話切替")
                    {
                        sum_buff = "05";
                    }
                    else if(data == "未使用")
                    {
                        sum_buff = "06";
                    }
                    else
                    {
                        // Any other text is stored as "FF", which ReadItem shows as "未使用".
                        sum_buff = "FF";
                    }
                    break;

                case e_item.IT_SpeakerMute:
                    if(data == "解除")
                    {
                        sum_buff = "00";
                    }
                    else
                    {
                        sum_buff = "01";
                    }
                    break;

                case e_item.IT_SPK_VOLUME:
                    // Subtracts 1 from the display volume and adds a '0' prefix, so 1–16 become
                    // "00"–"0F".
                    j = Convert.ToInt32(data) - 1;
                    work = j.ToString("X");
                    sum_buff = '0' + work;
                    break;

                case e_item.IT_VOX_Level:
                    if(data == "低")
                    {
                        sum_buff = "00";
                    }
                    else
                    {
                        sum_buff = "01";
                    }
                    break;

                case e_item.IT_VoxFuncEnb:
                    if(data == "FALSE")
                    {
                        sum_buff = "00";
                    }
                    else
                    {
                        sum_buff = "01";
                    }
                    break;

                case e_item.IT_PermanentPairEnb:
                    // Inverted like ReadItem: "解除" writes "FF", and any other text writes "00".
                    if(data == "解除")
                    {
                        sum_buff = "FF";
                    }
                    else
                    {
                        sum_buff = "00";
                    }
                    break;
            }
            FlashBlock[adr] = sum_buff;
        }

        /// <summary>
        /// Lets the user pick a file and reads it as Shift-JIS text, one "index,value" pair per
        /// line. The first 80 lines go to bank A and every later line to bank B, so a line's
        /// position decides its bank, not its index. This matches the 80 + 4 lines that the save
        /// methods write. Returns false on cancel. A non-numeric index, an out-of-range index or a
        /// line without a comma throws; the error is shown in a message box and false is returned,
        /// but lines already read stay applied.
        /// </summary>
        public bool FileOpen()
        {
            string[] text = null;
            OpenFileDialog openFileDialog1 = null;
            int j;
            char[] delim = new char[]{','};
            StreamReader sr = null;
            string inputDataLine = null;

            try
            {
                openFileDialog1 = new OpenFileDialog();
                openFileDialog1.Filter = "CSV形式(*.csv)|*.csv|すべてのファイル(*.*)|*.*";
                if(openFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    return(false);
                }
                // FileName is set before reading, so it keeps the new path even if loading then
                // fails.
                FileName = openFileDialog1.FileName;
                sr = new StreamReader(FileName, System.Text.Encoding.GetEncoding("shift-jis"));
                j = 0;
                while ((inputDataLine = sr.ReadLine()) != null)
                {
                    text = inputDataLine.Split(delim);/* コンマで分割して配列に格納 */
                    if(j < 80)
                    {
                        FlashBlockA[Convert.ToInt16(text[0])] = text[1];
                    }
                    else
                    {
                        FlashBlockB[Convert.ToInt16(text[0])] = text[1];
                    }
                    j++;
                }
                sr.Close();
            }
            catch(Exception e)
            {
                MessageBox.Show("ファイルオープンエラー" + e);
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Asks for a file name, then writes bank A entries 0–79 followed by bank B entries 0–3 as
        /// "index,value" lines in Shift-JIS. FileName is cleared while the dialog is open and
        /// restored on cancel. Once a name is chosen, it is kept even if writing fails.
        /// </summary>
        public bool SaveAsFile()/* 別名で保存 */
        {
            SaveFileDialog saveFileDialog1 = null;
            StreamWriter sw = null;
            int i, j;
            string oldFileName = FileName;

            FileName = "";
            try
            {
                saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.Filter = "CSV形式(*.csv)|*.csv|すべてのファイル(*.*)|*.*";
                if (saveFileDialog1.ShowDialog() != DialogResult.OK)
                {
                    FileName = oldFileName;
                    return(false);
                }
                else
                {
                    FileName = saveFileDialog1.FileName;
                    sw = new StreamWriter(FileName, false, System.Text.Encoding.GetEncoding("shift-jis"));
                    for (i = 0; i < 80; i++)
                    {
                        sw.WriteLine(string.Format("{0},{1}", Convert.ToString(i), FlashBlockA[i]));/* 保存 System. 省略可 */
                    }

                    for (j = 0; j < 4; j++)
                    {
                        sw.WriteLine(string.Format("{0},{1}", Convert.ToString(j), FlashBlockB[j]));/* 保存 System. 省略可 */
                    }

                    sw.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("ファイルセーブエラー" + e);
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Writes the same 84 lines as SaveAsFile to the current FileName without asking. FileName
        /// must already have been set by FileOpen or SaveAsFile; otherwise the StreamWriter
        /// constructor throws and the error is shown. Nothing is returned, so a message box is the
        /// only sign of failure.
        /// </summary>
        public void SaveFile()
        {
            StreamWriter sw = null;
            int i, j;

            try
            {
                sw = new StreamWriter(FileName, false, System.Text.Encoding.GetEncoding("shift-jis"));
                for (i = 0; i < 80; i++)
                {
                    sw.WriteLine(string.Format("{0},{1}", Convert.ToString(i), FlashBlockA[i]));/* 保存 System. 省略可 */
                }

                for (j = 0; j < 4; j++)
                {
                    sw.WriteLine(string.Format("{0},{1}", Convert.ToString(j), FlashBlockB[j]));/* 保存 System. 省略可 */
                }

                sw.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("ファイルセーブエラー" + e);
            }
        }
    }
}
