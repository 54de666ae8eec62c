/*
 * Keeps a 48-entry image of the device's test register area, where entry k stands for address
 * 0x1000 + k, and exchanges it with the device through the uart object. TestCommand puts a command
 * in entry 0 and passes the image to a block write at 0x1000. ReadTestReg fills entries 32–47 from
 * a block read at 0x1020, and ReadTestRegSingle refreshes one entry. Replies are decoded from
 * ASCII hex the same way as in DataBase.ReadFlash.
 */
using System;
using System.Windows.Forms;  //MessageBox使用

namespace Config
{
    class Test
    {
        bool ForcedMuteOff;
        /// <summary>
        /// Each entry is two hex characters and starts as "00". The array is public so callers can
        /// read the results that ReadTestReg stores in entries 32–47.
        /// </summary>
        public String[] TestReg;

        public Test()
        {
            TestReg = new string[48];

            for(int i = 0; i < 48; i++)
            {
                TestReg[i] = "00";
            }
            ForcedMuteOff = false;
        }

        /// <summary>
        /// Only entry 0 is changed here. The whole array is still passed to BlockWrite, so whatever
        /// the other entries hold, including earlier read results, is handed over as well.
        /// </summary>
        public bool TestCommand(string command,string portname,uart serial_port)
        {
            TestReg[0] = command;
            if(false == SendTestRegBlock(0x1000,portname,serial_port))
            {
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Decodes 16 bytes from reply characters 3–34 into entries 32–47, which match addresses
        /// 0x1020–0x102F. When BlockRead fails it returns false and leaves TestReg unchanged.
        /// </summary>
        public bool ReadTestReg(string portname,uart serial_port)
        {
            int i, j;
            string tmp = null;

            if(true == serial_port.BlockRead(e_bank.BLOCK_TEST,0x1020,portname))
            {
                int cnt_p1 = 0; //コピー先アドレスカウンタ用	
                for(i = 0; i < 32; i += 2)
                {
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
                    tmp = j.ToString("X");
                    if(tmp.Length == 1)
                    {
                        tmp = "0" + tmp;
                    }
                    TestReg[cnt_p1 + 32] = tmp;
                    cnt_p1++;
                }
            }
            else
            {
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Reads one byte and stores it at entry adr - 0x1000, so adr must lie between 0x1000 and
        /// 0x102F. Example: 0x1025 goes to entry 37.
        /// </summary>
        public bool ReadTestRegSingle(Int32 adr,string portname,uart serial_port)
        {
            int i;
            string tmp = null;

            if(true == serial_port.ByteRead(e_bank.BLOCK_TEST,adr,portname))
            {
                if(serial_port.rx_buff[3] > 0x40) // 0A以上はアルファベット
                {
                    i = ((serial_port.rx_buff[3] & 0x0f) + 9) * 16; // 3バイトめ
                }
                else // 0A未満は数字
                {
                    i = (serial_port.rx_buff[3] & 0x0f) * 16;  // 3バイトめ
                }

                if(serial_port.rx_buff[4] > 0x40) // 0A以上はアルファベット
                {
                    i = i + ((serial_port.rx_buff[4] & 0x0f) + 9);  // 4バイトめ
                }
                else // 0A未満は数字
                {
                    i = i + (serial_port.rx_buff[4] & 0x0f);  // 4バイトめ
                }
                tmp = i.ToString("X");
                if(tmp.Length == 1)
                {
                    tmp = "0" + tmp;
                }
                TestReg[adr - 0x1000] = tmp;
            }
            else
            {
                return(false);
            }
            return(true);
        }

        private bool SendTestRegBlock(Int32 adr,string portname,uart serial_port)
        {
            if(false == serial_port.BlockWrite(TestReg,e_bank.BLOCK_TEST,adr,portname))
            {
                return(false);
            }
            return(true);
        }

        /// <summary>
        /// Sends entry adr - 0x1000 as a single-byte write to that same address.
        /// </summary>
        private bool SendTestRegSingle(Int32 adr,string portname,uart serial_port)
        {
            if(false == serial_port.ByteWrite(TestReg[adr - 0x1000],e_bank.BLOCK_TEST,adr,portname))
            {
                return(false);
            }
            return(true);
        }
    }
}
