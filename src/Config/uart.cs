/*
 * Builds ASCII-hex command frames for a serial device and exchanges them over one shared
 * SerialPort. Each public read or write method turns a bank and offset into a four-hex-digit
 * address, fills tx_buff with a frame (byte 1, two command characters, address, optional data, two
 * checksum characters, CR), and sets tx_length and rx_cnt. Only after that does it call RxPort.
 * RxPort opens or reuses the port, clears pending input, sends the frame through WritePort, waits
 * for rx_cnt bytes, and leaves the reply in rx_buff and rx_buff_length for the caller.
 */
using System;
using System.IO.Ports;
namespace Config{
	class uart{
		public SerialPort port;
		/// <summary>
		/// Reply bytes from the most recent exchange; rx_buff_length counts the valid bytes.
		/// </summary>
		public byte []rx_buff;
		public int rx_buff_length;
		/// <summary>
		/// Number of reply bytes RxPort waits for and reads; each command method sets it before
		/// calling RxPort.
		/// </summary>
		private int rx_cnt;
		/// <summary>
		/// Name of the port last opened; it is empty until the first open and is not cleared by
		/// PortClose.
		/// </summary>
		private string nowPort;
		private byte []tx_buff;
		private int tx_length;
		public uart(){
			port = new SerialPort();
			this.rx_buff = new byte[100];
			this.rx_buff_length = 0;
			this.nowPort = "";
			this.tx_buff = new byte[50];
		}
		/// <summary>
		/// Returns null instead of an array when enumerating ports throws Win32Exception.
		/// </summary>
		public string[] GetPortName(){
			string[] ssPortName=null;

			try{
				ssPortName = SerialPort.GetPortNames();
			}catch(System.ComponentModel.Win32Exception e){
				System.Windows.Forms.MessageBox.Show("COMポートエラー" + e);
				return null;
			}
			return ssPortName;
		}

		/// <summary>
		/// Sends command "14" and expects a 38-byte reply.
		/// </summary>
		public bool BlockRead(e_bank bank,int adr,string portname){
			string ssData = null;
			int dwAdrs=0,dwCnd,dwSend;
			string strCmd = null;
			
			// USER, EEPROM and COMMON_PARA are shifted by 0x400, 0x800 and 0xC00; INHOUSE and RAM
			// use adr unchanged. For example, USER with adr 16 becomes 1040, which is 0x410.
			switch(bank){
				case e_bank.INHOUSE:
					dwAdrs = adr;
					break;
				case e_bank.USER:
					dwAdrs = adr + 1024;
					break;
				case e_bank.EEPROM:
					dwAdrs = adr + 2048;
					break;
				case e_bank.COMMON_PARA:
					dwAdrs = adr + 3072;
					break;
				case e_bank.RAM:
					dwAdrs = adr;
					break;
			}
			
			ssData = dwAdrs.ToString("X");
			// Left-pads the hex address to four characters, so 0x410 becomes "0410"; this lets the
			// four address bytes below always index ssData[0..3].
			switch(ssData.Length){
				case 1:
					ssData = "000"+ssData;
					break;
				case 2:
					ssData = "00"+ssData;
					break;
				case 3:
					ssData = "0" + ssData;
					break;
			}
			
			tx_buff[0] = 1;//SOM
			tx_buff[1] = (byte)'1';//Command
			tx_buff[2] = (byte)'4';//Command
			tx_buff[3] = (byte)ssData[0];//IA3(MSB)
			tx_buff[4] = (byte)ssData[1];//IA2
			tx_buff[5] = (byte)ssData[2];//IA1
			tx_buff[6] = (byte)ssData[3];//IA0(LSB)
			
			// The checksum is the complement of the sum of every byte after SOM, kept to 8 bits.
			// For ByteRead of INHOUSE address 0 the sum is 0x31+0x32+4*0x30 = 0x123, and
			// ~0x123&0xFF = 0xDC, which is sent as "DC".
			dwCnd = tx_buff[1] + tx_buff[2] + tx_buff[3] + tx_buff[4] + tx_buff[5] + tx_buff[6];
			dwSend = ~dwCnd&0xFF;
			strCmd = dwSend.ToString("X");
			// A checksum below 0x10 yields one hex digit, so a leading zero keeps CKH/CKL two
			// characters.
			if(strCmd.Length == 1){
				strCmd = "0" + strCmd;
			}
			tx_buff[7] = (byte)strCmd[0];//CKH
			tx_buff[8] = (byte)strCmd[1];//CKL
			tx_buff[9] = 13;//EOM
			
			tx_length = 10;
			rx_cnt = 38;
			if(RxPort(portname) == false){
				tx_buff[0] = rx_buff[0];
				System.Windows.Forms.MessageBox.Show("応答がありません");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Sends command "12" for a single value and expects an 8-byte reply.
		/// </summary>
		public bool ByteRead(e_bank bank,int adr,string portname){
			string ssData=null;
			int dwAdrs=0,dwCnd,dwSend;
			string strCmd=null;
			
			switch(bank){
				case e_bank.INHOUSE:
					dwAdrs = adr;
					break;
				case e_bank.USER:
					dwAdrs = adr + 1024;
					break;
				case e_bank.EEPROM:
					dwAdrs = adr + 2048;
					break;
				case e_bank.COMMON_PARA:
					dwAdrs = adr + 3072;
					break;
				case e_bank.RAM:
					dwAdrs = adr;
					break;
			}
			
			ssData = dwAdrs.ToString("X");
			switch(ssData.Length){
				case 1:
					ssData = "000"+ssData;
					break;
				case 2:
					ssData = "00"+ssData;
					break;
				case 3:
					ssData = "0" + ssData;
					break;
			}
			
			tx_buff[0] = 1;//SOM
			tx_buff[1] = (byte)'1';//Command
			tx_buff[2] = (byte)'2';//Command
			tx_buff[3] = (byte)ssData[0];//IA3(MSB)
			tx_buff[4] = (byte)ssData[1];//IA2
			tx_buff[5] = (byte)ssData[2];//IA1
			tx_buff[6] = (byte)ssData[3];//IA0(LSB)
			
			dwCnd = tx_buff[1] + tx_buff[2] + tx_buff[3] + tx_buff[4] + tx_buff[5] + tx_buff[6];
			dwSend = ~dwCnd&0xFF;
			strCmd = dwSend.ToString("X");
			if(strCmd.Length == 1){
				strCmd = "0" + strCmd;
			}
			tx_buff[7] = (byte)strCmd[0];//CKH
			tx_buff[8] = (byte)strCmd[1];//CKL
			tx_buff[9] = 13;//EOM
			
			tx_length = 10;
			rx_cnt = 8;
			if(RxPort(portname) == false){
				System.Windows.Forms.MessageBox.Show("応答がありません");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Sends command "13" with 16 values taken from data; each value contributes its first two
		/// characters.
		/// </summary>
		public bool BlockWrite(string []data,e_bank bank,int adr,string portname){
			int dwAdrs=0,dwAdrs2=0,dwCnd,dwSend;
			string strCmd=null;
			string ssData=null;
			
			// dwAdrs2 is the index into data where the 16 values start. For RAM it is adr - 4096;
			// for the other banks it is adr.
			switch(bank){
				case e_bank.INHOUSE:
					dwAdrs = adr;
					dwAdrs2 = adr;
					break;
				case e_bank.USER:
					dwAdrs = adr + 1024;
					dwAdrs2 = adr;
					break;
				case e_bank.EEPROM:
					dwAdrs = adr + 2048;
					dwAdrs2 = adr;
					break;
				case e_bank.COMMON_PARA:
					dwAdrs = adr + 3072;
					dwAdrs2 = adr;
					break;
				case e_bank.RAM:
					dwAdrs = adr;
					dwAdrs2 = adr - 4096;
					break;
			}
			
			ssData = dwAdrs.ToString("X");
			switch(ssData.Length){
				case 1:
					ssData = "000"+ssData;
					break;
				case 2:
					ssData = "00"+ssData;
					break;
				case 3:
					ssData = "0" + ssData;
					break;
			}
			
			tx_buff[0] = 1;//SOM
			tx_buff[1] = (byte)'1';//Command
			tx_buff[2] = (byte)'3';//Command
			tx_buff[3] = (byte)ssData[0];//IA3(MSB)
			tx_buff[4] = (byte)ssData[1];//IA2
			tx_buff[5] = (byte)ssData[2];//IA1
			tx_buff[6] = (byte)ssData[3];//IA0(LSB)
			
			dwCnd = tx_buff[1] + tx_buff[2] + tx_buff[3] + tx_buff[4] + tx_buff[5] + tx_buff[6];
			
			// i walks the 32 data bytes two at a time while j advances one data entry. The data
			// bytes fill tx_buff[7..38] and are added to the checksum, which is why the checksum
			// lands at 39 and 40.
			for(int i=0,j=dwAdrs2;i<32;i+=2){
				tx_buff[7+i] = (byte)data[j][0];//ⅰバイト目 Dn(4bit単位)
				dwCnd += tx_buff[7+i];
				tx_buff[7+1+i] = (byte)data[j][1];//ⅱバイト目 Dn(4bit単位)
				dwCnd += tx_buff[7+1+i];
				j ++;
			}
			
			dwSend = ~dwCnd&0xFF;
			strCmd = dwSend.ToString("X");
			if(strCmd.Length == 1){
				strCmd = "0" + strCmd;
			}
			tx_buff[39] = (byte)strCmd[0];//CKH
			tx_buff[40] = (byte)strCmd[1];//CKL
			tx_buff[41] = 13;//EOM
			tx_length = 42;
			rx_cnt = 1;
			if(RxPort(portname) == false){
				System.Windows.Forms.MessageBox.Show("応答がありません");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Sends command "11" with the first two characters of data as DH and DL; these two bytes
		/// are also included in the checksum.
		/// </summary>
		public bool ByteWrite(string data,e_bank bank,int adr,string portname){
			string ssData=null;
			int dwAdrs=0,dwCnd,dwSend;
			string strCmd=null;
			
			switch(bank){
				case e_bank.INHOUSE:
					dwAdrs = adr;
					break;
				case e_bank.USER:
					dwAdrs = adr + 1024;
					break;
				case e_bank.EEPROM:
					dwAdrs = adr + 2048;
					break;
				case e_bank.COMMON_PARA:
					dwAdrs = adr + 3072;
					break;
				case e_bank.RAM:
					dwAdrs = adr;
					break;
			}
			
			ssData = dwAdrs.ToString("X");
			switch(ssData.Length){
				case 1:
					ssData = "000"+ssData;
					break;
				case 2:
					ssData = "00"+ssData;
					break;
				case 3:
					ssData = "0" + ssData;
					break;
			}
			
			tx_buff[0] = 1;//SOM
			tx_buff[1] = (byte)'1';//Command
			tx_buff[2] = (byte)'1';//Command
			tx_buff[3] = (byte)ssData[0];//IA3(MSB)
			tx_buff[4] = (byte)ssData[1];//IA2
			tx_buff[5] = (byte)ssData[2];//IA1
			tx_buff[6] = (byte)ssData[3];//IA0(LSB)
			tx_buff[7] = (byte)data[0];//DH
			tx_buff[8] = (byte)data[1];//DL
			
			dwCnd = tx_buff[1] + tx_buff[2] + tx_buff[3] + tx_buff[4] + tx_buff[5] + tx_buff[6] + tx_buff[7] + tx_buff[8];
			dwSend = ~dwCnd&0xFF;
			strCmd = dwSend.ToString("X");
			if(strCmd.Length == 1){
				strCmd = "0" + strCmd;
			}
			tx_buff[9] = (byte)strCmd[0];//CKH
			tx_buff[10] = (byte)strCmd[1];//CKL
			tx_buff[11] = 13;//EOM
			
			tx_length = 12;
			rx_cnt = 1;
			
			if(RxPort(portname) == false){
				System.Windows.Forms.MessageBox.Show("応答がありません");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Closes only when the port is open and portname matches the port last opened; otherwise
		/// it returns false. It also returns true when Close throws, after showing the error.
		/// </summary>
		public bool PortClose(string portname){
			if(port.IsOpen==true && portname !="" && nowPort==portname){
				try{
					port.Close();
				}catch(Exception e){
					System.Windows.Forms.MessageBox.Show("COMクローズエラー"+e);
				}
			}else{
				return false;
			}
			return true;
		}
		private bool WritePort(byte []buf,int length,string portname){
			// Switching to a different port name closes the current one first.
			if(nowPort!="" && nowPort!=portname){
				try{
					port.Close();
				}catch(Exception e){
					System.Windows.Forms.MessageBox.Show("COMクローズエラー"+e);
				}
			}
			bool err=false;
			// Opens only when the port is closed and the name differs from nowPort. nowPort is
			// assigned before Open, so it holds the new name even if Open fails.
			if(port.IsOpen==false && portname!="" && nowPort!=portname){
				port.PortName = portname;
				port.BaudRate = 9600;
				port.Parity = Parity.None;
				port.StopBits = System.IO.Ports.StopBits.One;
				try{
					nowPort = portname;
					port.Open();
				}catch(Exception e){
					port.Close();
					System.Windows.Forms.MessageBox.Show("COMポートエラー"+e);
					err = true;
				}
			}
			if(err==false && portname!=""){
				try{
					port.Write(buf,0,length);
				}catch(Exception e){
					port.Close();
					System.Windows.Forms.MessageBox.Show("COMポートエラー"+e);
					return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Drives one request/response exchange using the tx_buff, tx_length and rx_cnt values the
		/// caller set; it returns false when the reply is short or the port fails.
		/// </summary>
		private bool RxPort(string portname){
			byte []bbuf=new byte[100];
			this.rx_buff_length = 0;
			if(nowPort!="" && nowPort!=portname){
				try{
					port.Close();
				}catch(Exception e){
					System.Windows.Forms.MessageBox.Show("COMクローズエラー"+e);
					return false;
				}
			}
			// First open, or a change of port: configures 9600 baud, no parity and one stop bit,
			// then opens.
			if(portname!="" && nowPort != portname){
				if(port.IsOpen==false){
					port.PortName = portname;
					port.BaudRate = 9600;
					port.Parity = Parity.None;
					port.StopBits = System.IO.Ports.StopBits.One;
					try{
						nowPort = portname;
						port.Open();
					}catch(Exception e){
						System.Windows.Forms.MessageBox.Show("COMポートエラー"+e);
						return false;
					}
				}
			}else if(portname!="" && port.IsOpen==false){
				port.PortName = portname;
				port.BaudRate = 9600;
				port.Parity = Parity.None;
				port.StopBits = System.IO.Ports.StopBits.One;
				try{
					nowPort = portname;
					port.Open();
				}catch(Exception e){
					System.Windows.Forms.MessageBox.Show("COMポートエラー"+e);
					return false;
				}
			}
			if(portname!=""){
				try{
					// Drops stale input so that BytesToRead counts only the reply to this frame.
					port.DiscardInBuffer();
				}catch(Exception e){
					port.Close();
					System.Windows.Forms.MessageBox.Show("COMポートエラー"+e);
					return false;
				}
				this.WritePort(this.tx_buff,this.tx_length,portname);
				// Polling waits 100 ms and then up to 200, 100 and 200 ms more, about 600 ms in
				// all, stopping early once rx_cnt bytes are waiting.
				System.Threading.Thread.Sleep(100);//アドホック
				try{
					if(port.BytesToRead < this.rx_cnt){
						System.Threading.Thread.Sleep(200);
						if(port.BytesToRead < this.rx_cnt){
							System.Threading.Thread.Sleep(100);
							if(port.BytesToRead < this.rx_cnt){
								System.Threading.Thread.Sleep(200);
								if(port.BytesToRead < this.rx_cnt){
								}
							}
						}
					}
				}catch(Exception e){
					System.Windows.Forms.MessageBox.Show("COMポートエラー"+e);
					return false;
				}
				// Reads exactly rx_cnt bytes even if more are waiting. If fewer arrived, the call
				// fails with rx_buff_length left at 0.
				if(port.BytesToRead >= this.rx_cnt){
					try{
						port.Read(bbuf,0,this.rx_cnt);
					}catch(Exception){
						port.Close();
					}
					// Copies into rx_buff until rx_cnt bytes are taken or a zero byte is met; a
					// zero byte ends the reply early.
					foreach(byte c in bbuf){
						if(this.rx_buff_length == this.rx_cnt){
							break;
						}
						if(c != 0x0){
							this.rx_buff[this.rx_buff_length++] = c;
						}else{
							break;
						}
					}
				}else{
					return false;
				}
			}
			return true;
		}
	}
}
