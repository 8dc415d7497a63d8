/*
 * Holds two sets of radio-module parameters and converts each to and from its byte frame. The
 * first set is the plain fields; the second is the _r fields, carried in frames with two extra
 * 0xCF bytes in front. The ConvertBuffToByteParam methods split a received frame into fields with
 * shifts and masks. The ConvertByteParamToBuff methods pack the fields back behind a fixed header,
 * and the ParamToString methods show that packed frame as hex text. Decoded field values index the
 * string tables, and the two-entry label arrays are indexed by LanguageFlag. GetModelsType picks a
 * model-type string; EnumStrGet builds input-range hints from E22.deviceModelsType.
 */
using System;
using System.Windows.Forms;
using System.Windows;

namespace RF_Setting_E22_
{
    public class Module
    {
        /// <summary>
        /// Parameter set for the 12-byte frame. AddrH, AddrL, NETID, Channel, KeysH and KeysL hold
        /// whole bytes. The others hold bit fields and must stay within their width (Power 0–3, WOR
        /// 0–7), because packing ORs them in without masking.
        /// </summary>
        public byte AddrH;
        public byte AddrL;
        public byte NETID;
        public byte Channel;
        public byte KeysH;
        public byte KeysL;
        public byte RSSI;
        public byte ChannelRSSI;
        public byte Power_mode;
        public byte LBT;
        public byte WOR;
        public byte RelayEnable;
        public byte TranslateMode;
        public byte UartRate;
        public byte AirRate;
        public byte WorEnable;
        public byte PacketLen;
        public byte Power;
        public byte UartParity;
        public string SoftVersion;
        public string SoftVersion_r;
        public byte Version;
        public ushort Name;
        public byte myFrequency;
        public Byte myAirRate;
        public Byte myPower;
        public byte defAirRate;
        /// <summary>
        /// The same fields for the 14-byte frame. They are filled and packed by the _r conversion
        /// methods at offsets two bytes later than the plain set.
        /// </summary>
        public byte AddrH_r;
        public byte AddrL_r;
        public byte NETID_r;
        public byte Channel_r;
        public byte KeysH_r;
        public byte KeysL_r;
        public byte RSSI_r;
        public byte ChannelRSSI_r;
        public byte Power_mode_r;
        public byte LBT_r;
        public byte WOR_r;
        public byte RelayEnable_r;
        public byte TranslateMode_r;
        public byte UartRate_r;
        public byte AirRate_r;
        public byte WorEnable_r;
        public byte PacketLen_r;
        public byte Power_r;
        public byte UartParity_r;
        public byte Version_r;
        public ushort Name_r;
        public byte myFrequency_r;
        public byte myAirRate_r;
        public byte myPower_r;
        public byte defAirRate_r;
        public byte defChannel = 0;
        public byte defChannel_r;

        /// <summary>
        /// Text for one-bit fields, indexed by the decoded bit (0 or 1), in English (_EN) or
        /// Chinese (_CH).
        /// </summary>
        public string[] LBT_enum_EN = new string[]{ "Disable", "Enable" };
        public string[] RSSI_enum_EN = new string[] { "Disable", "Enable" };
        public string[] ChannelRSSI_enum_EN = new string[] { "Disable","Enable" };
        public string[] Power_mode_enum_EN = new string[] { "DCDC", "LDO" };
        public string[] RelayEnable_enum_EN = new string[] { "Disable", "Enable" };
        public string[] TranslateMode_enum_EN = new string[] { "Normal", "Fixed" };
        public string[] WorEnable_enum_EN = new string[] { "Recieve", "Translate"};
        public string[] LBT_enum_CH = new string[] { "关闭", "打开" };
        public string[] RSSI_enum_CH = new string[] { "关闭", "打开" };
        public string[] ChannelRSSI_enum_CH = new string[] { "关闭", "打开" };
        public string[] Power_mode_enum_CH = new string[] { "DCDC", "LDO" };
        public string[] RelayEnable_enum_CH = new string[] { "关闭", "打开" };
        public string[] TranslateMode_enum_CH = new string[] { "透传", "定点" };
        public string[] WorEnable_enum_CH = new string[] { "接收方", "发送方" };


        /// <summary>
        /// GetModelsType returns entries by index, so reordering this list changes which type each
        /// series, frequency and power resolves to.
        /// </summary>
        public string[] ModulesType_enum = new string[]{"E22-400T22S",
                                                        "E22-400T30S",
                                                        "E22-230T22S",
                                                        "E22-230T30S",
                                                        "900-900T22S",
                                                        "900-900T30S",
                                                        "E90-DTU(400SL37)",
                                                        "E90-DTU(230SL37)",
                                                        "E310-900T23S",
                                                        "E310-400T23S",
                                                        "E22-400T33S",
                                                        "E22-230T33S",
                                                        "E29-400T22S",
                                                        "E22-400T37S",
                                                        "E22P-400T30S",
                                                        "E290-400T22S",
                                                        "E290-900T20S",
                                                        "E310-230T23S"};

        /// <summary>
        /// GetModelsType indexes this array 1-based and compares entries by exact text, so num 4
        /// selects "433MHz".
        /// </summary>
        public string[] Frequency_enum = new string[]{  "170MHz",
                                                        "230MHz",
                                                        "315MHz",
                                                        "433MHz",
                                                        "470MHz",
                                                        "780MHz",
                                                        "868MHz",
                                                        "915MHz",
                                                        "2.4GHz",
                                                        "400MHz",
                                                        "900MHz"};
        /// <summary>
        /// Indexed by the decoded field. UartRate, AirRate and WOR are three bits (0–7, eight
        /// entries); PacketLen, Power and UartParity are two bits (0–3).
        /// </summary>
        public string[] UartRate_enum = new string[] { "1200bps", "2400bps", "4800bps", "9600bps", "19200bps", "38400bps", "57600bps", "115200bps" };
        public string[] AirRate_enum = new string[] { "0.3Kbps", "1.2Kbps", "2.4Kbps", "4.8Kbps", "9.6Kbps", "19.2Kbps", "38.4Kbps", "62.5Kbps" };
        public string[] WOR_enum = new string[] { "500ms", "1000ms", "1500ms", "2000ms", "2500ms", "3000ms", "3500ms", "4000ms" };
        public string[] PacketLen_enum = new string[] { "240 Bytes", "128 Bytes", "64 Bytes", "32 Bytes" };
        public string[] Power_enum = new string[] { "22dBm", "17dBm", "13dBm", "10dBm" };
        public string[] UartParity_enum = new string[] { "8N1", "8O1", "8E1", "8N1" };
        /// <summary>
        /// Label texts: index 0 is English and index 1 is Chinese, matching the Language values
        /// kept in LanguageFlag.
        /// </summary>
        public string[] LocalTabPage_text = new string[] { "Local Configuration", "本地配置" };
        public string[] RemoteTabPage_text = new string[] { "Remote Configuration", "远程配置" };
        public string[] Addr_label = new string[] { "Addres", "模块地址" };
        public string[] NETID_label = new string[] { "NET  ID", "网络  ID" };
        public string[] Channel_label = new string[] { "Channel", "频率信道" };
        public string[] Keys_label = new string[] { "Key", "密     钥" };
        public string[] RssiEnable_label = new string[] { "Packet RSSI", "数据RSSI" };
        public string[] ChannelRssi_label = new string[] { "Channel RSSI", "信道RSSI" };
        public string[] Power_mode_label = new string[] { "Power mode", "电源模式" };
        public string[] LbtEnable_label = new string[] { "LBT", "LBT 使能" };
        public string[] WorCycle_label = new string[] { "Wor Cycle", "WOR周期" };
        public string[] RelayEnable_label = new string[] { "Relay", "中继使能" };
        public string[] TranslateMode_label = new string[] { "Tran Mode", "传输方式" };
        public string[] UartRate_label = new string[] { "Baud Rate", "波 特 率" };
        public string[] AirRate_label = new string[] { "Air Rate", "空中速率" };
        public string[] WorEnable_label = new string[] { "WOR Role", "WOR角色" };
        public string[] PacketLen_label = new string[] { "Packet Size", "分包包长" };
        public string[] Power_label = new string[] { "Power", "模块功率" };
        public string[] UartParity_label = new string[] { "Parity", "奇偶校验" };
        public string[] UpDownload = new string[] { "Download mode", "固件升级" };
        public string[] Read_button_Text = new string[] { "Get Param", "读取参数" };
        public string[] SerialCtr_button_OpenText = new string[] { "Open Port", "打开串口" };
        public string[] SerialCtr_button_CloseText = new string[] { "Close Port", "关闭串口" };
        public string[] Write_Param_button_Text = new string[] { "Set Param", "写入参数" };
        public string[] Supported_button_Text = new string[] { "Modules", "查看支持型号" };
        public string[] Preset_button_Text = new string[] { "Param Reset", "恢复出厂设置" };
        public string[] Open_file_Text = new string[] { "Open file", "打开文件" };
        public string[] Ymodem_Down_Text = new string[] { "Download", "开始下载" };
        public string[] ParmSave_Text = new string[] { "ParaSave", "参数保存" };
        public string[] TxtSet_Text = new string[] { "FileSet", "文件配置" };
        public string[] selectfile_Text = new string[] { "Select File", "加载配置文件" };

        public string[] Company_Label = new string[] { "Copyright@ Northwind Radio Co.Ltd", "本软件所属权归北风无线有限公司所有" };
        public string[] Link_Label = new string[] { "Website：www.northwind-radio.example", "官方网站：www.northwind-radio.example" };
        /// <summary>
        /// Chooses the column of every two-entry label array. It is also the lan argument
        /// EnumStrGet expects. It starts as Chinese (1).
        /// </summary>
        public byte LanguageFlag = (byte)Language.Chinese;
        public byte WirelessCon_r = 1;
        public byte write_flagsr = 0;
        public byte read_flagsr = 0;
        public byte Airrate_Set__flag = 1;

        /// <summary>
        /// These values are the row index of the hint table in EnumStrGet, so the order address,
        /// channel, NETID, key must match that table.
        /// </summary>
        public enum TextBoxEnum : int
        {
            AddrSet_Order = 0,
            ChannelSet_Order = 1,
            NETIDSet_Order = 2,
            KeysSet_Order = 3
        }
        public enum Language : int
        {
            English = 0,
            Chinese = 1,
        }


        /// <summary>
        /// Maps a series code (name), a 1-based index into Frequency_enum (num) and a power figure
        /// to a ModulesType_enum entry. A num outside 1..11 throws IndexOutOfRangeException.
        /// Example: name 0x22, num 4 gives "433MHz", and power 30 returns ModulesType_enum[1].
        /// </summary>
        public string GetModelsType(UInt16 name, int num, int power)   //根据通用配置获取产品型号
        {

            if (name == 0x22)  //E22系列
            {
                if (Frequency_enum[num - 1] == "433MHz" || Frequency_enum[num - 1] == "400MHz")    //433MHz和400MHz产品型号一样
                {
                    if (22 == power)
                    {
                        return ModulesType_enum[0];
                    }
                    else if (30 == power)
                    {
                        return ModulesType_enum[1];
                    }
                    else if (33 == power)
                    {
                        return ModulesType_enum[10];
                    }
                    else if (37 == power)
                    {
                        return ModulesType_enum[13];
                    }
                    else if (44 == power)
                    {
                        // Power 44 resolves to the same entry as power 22.
                        return ModulesType_enum[0];
                    }
                }
                else if ("230MHz" == Frequency_enum[num - 1])
                {
                    if (22 == power)
                    {
                        return ModulesType_enum[2];
                    }
                    else if (30 == power)
                    {
                        return ModulesType_enum[3];
                    }
                    else if (33 == power)
                    {
                        return ModulesType_enum[11];
                    }
                }
                else if (Frequency_enum[num - 1] == "900MHz")
                {
                    if (22 == power)
                    {
                        return ModulesType_enum[4];
                    }
                    else if (30 == power)
                    {
                        return ModulesType_enum[5];
                    }
                }
            }
            // Each series test is a separate if. When a series block matches nothing it does not
            // return, and control falls through the remaining tests to the default at the end.
            if (name == 0x90)   //DTU
            {
                if (Frequency_enum[num - 1] == "433MHz" || Frequency_enum[num - 1] == "400MHz")    //433MHz和400MHz产品型号一样
                {
                    return ModulesType_enum[6];
                }
                else if ("230MHz" == Frequency_enum[num - 1])
                {
                    return ModulesType_enum[7];
                }
            }
            if (name == 0x31)   //E310
            {
                if (Frequency_enum[num - 1] == "900MHz")    
                {
                    return ModulesType_enum[8];
                }
                else if (Frequency_enum[num - 1] == "400MHz")    
                {
                    return ModulesType_enum[9];
                }
                else if (Frequency_enum[num - 1] == "230MHz")
                {
                    return ModulesType_enum[17];
                }
            }
            // All three bands listed here return the same entry, index 12.
            if (name == 0x1D)           //E29系列
            {
                if (Frequency_enum[num - 1] == "900MHz")      
                {
                    return ModulesType_enum[12];
                }
                else if (Frequency_enum[num - 1] == "433MHz")    
                {
                    return ModulesType_enum[12];
                }
                else if (Frequency_enum[num - 1] == "230MHz")   
                {
                    return ModulesType_enum[12];
                }
            }
            if (name == 0x16)
            {
                    if (Frequency_enum[num - 1] == "433MHz")
                {
                    return ModulesType_enum[14];
                }
             }
            if (name == 0x122)
            {
                if (Frequency_enum[num - 1] == "433MHz")
                {
                    return ModulesType_enum[15];
                }
                else if (Frequency_enum[num - 1] == "900MHz")
                {
                    return ModulesType_enum[16];
                }
            }
            // Used for every combination not matched above, such as name 0x22 with 433MHz and
            // power 25, or an unlisted series code.
            return ModulesType_enum[8];
        }

        /// <summary>
        /// Returns the range hint for one text box: the row comes from TextBoxEnum and the column
        /// from lan (0 English, 1 Chinese). Only the channel row depends on the model type. A lan
        /// above 1 throws.
        /// </summary>
        public string EnumStrGet(TextBoxEnum value, byte lan)
        {
            string channel_EN;
            string channel_CH;
            // An empty model type yields an empty hint before any Substring call that needs three
            // characters.
            if (E22.deviceModelsType == "") return "";

            // Reads the 3 characters after the first '-' of the type string, e.g. "400" for
            // ModulesType_enum[0] and "230" for "E310-230T23S". Types whose band there matches
            // none of the cases get the 0 -- 83 hint.
            int band = E22.deviceModelsType.IndexOf('-') + 1;
            if ("400" == E22.deviceModelsType.Substring(band, 3))  //type is 400MHz
            {
                channel_EN = "Decimal Format, 0 -- 83";
                channel_CH = "十进制, 0 -- 83";
            }
            else if (E22.deviceModelsType.Substring(band, 3) == "230")  //type is 230MHz
            {
                channel_EN = "Decimal Format, 0 -- 64";
                channel_CH = "十进制, 0 -- 64";
            }
            else if (E22.deviceModelsType.Substring(band, 3) == "900")   //type is 900MHz
            {
                channel_EN = "Decimal Format, 0 -- 80";
                channel_CH = "十进制, 0 -- 80";
            }
            else
            {
                channel_EN = "Decimal Format, 0 -- 83";
                channel_CH = "十进制, 0 -- 83";
            }

            // Address and key rows span two bytes (0–65535), the channel row uses the band text
            // chosen above, and NETID spans one byte (0–255).
            string[,] str= new string[4, 2] { { "Decimal Format，0 -- 65535", "十进制，0 -- 65535" }, { channel_EN, channel_CH }, { "Decimal Format，0 -- 255", "十进制，0 -- 255" }, { "Decimal Format，0 -- 65535", "十进制，0 -- 65535" } };
            return (str[(int)value, lan]);
        }

        //转换byte型数据成结构体类型数据
        public void ConvertBuffToByteParam(byte[] buff)
        {
            //本模块
            AddrH = buff[3];
            // Parameters start at index 3, after the three header bytes that
            // ConvertByteParamToBuff writes, so buff needs at least 12 bytes.
            AddrL = buff[4];
            NETID = buff[5];
            // Byte 6 holds UartRate in bits 7–5, UartParity in bits 4–3 and AirRate in bits 2–0.
            // Example 0x62: (0x62>>5)&7 = 3 ("9600bps"), (0x62>>3)&3 = 0, and 0x62&7 = 2
            // ("2.4Kbps").
            UartRate = (byte)((buff[6] >> 5) & 0x07);
            UartParity = (byte)((buff[6] >> 3) & 0x03);
            AirRate = (byte)(buff[6] & 0x07);
            // Byte 7 holds PacketLen in bits 7–6, Power_mode in bit 5, ChannelRSSI in bit 4 and
            // Power in bits 1–0. Bits 3–2 are not kept, so packing this set again writes them as
            // zero.
            PacketLen = (byte)((buff[7] >> 6) & 0x03);
            Power_mode = (byte)((buff[7] >> 5) & 0x01);
            ChannelRSSI = (byte)((buff[7] >> 4) & 0x01);
            Power = (byte)(buff[7] & 0x03);
            Channel = buff[8];
            // Byte 9 holds five one-bit flags, from bit 7 down to bit 3, and the WOR cycle index
            // in bits 2–0.
            RSSI = (byte)((buff[9] >> 7) & 0x01);
            TranslateMode = (byte)((buff[9] >> 6) & 0x01);
            RelayEnable = (byte)((buff[9] >> 5) & 0x01);
            LBT = (byte)((buff[9] >> 4) & 0x01);
            WorEnable = (byte)((buff[9] >> 3) & 0x01);
            WOR = (byte)(buff[9] & 0x07);
            KeysH = buff[10];
            KeysL = buff[11];
        }
        //转换byte型数据成结构体类型数据
        public void ConvertBuffToByteParam_r(byte[] buff)
        {
            // Same layout as ConvertBuffToByteParam, shifted by two to match the two 0xCF bytes
            // ConvertByteParamToBuff_r puts in front. buff needs at least 14 bytes.
            AddrH_r = buff[5];
            AddrL_r = buff[6];
            NETID_r = buff[7];
            UartRate_r = (byte)((buff[8] >> 5) & 0x07);
            UartParity_r = (byte)((buff[8] >> 3) & 0x03);
            AirRate_r = (byte)(buff[8] & 0x07);
            PacketLen_r = (byte)((buff[9] >> 6) & 0x03);
            Power_mode_r = (byte)((buff[9] >> 5) & 0x01);
            ChannelRSSI_r = (byte)((buff[9] >> 4) & 0x01);
            Power_r = (byte)(buff[9] & 0x03);
            Channel_r = buff[10];
            RSSI_r = (byte)((buff[11] >> 7) & 0x01);
            TranslateMode_r = (byte)((buff[11] >> 6) & 0x01);
            RelayEnable_r = (byte)((buff[11] >> 5) & 0x01);
            LBT_r = (byte)((buff[11] >> 4) & 0x01);
            WorEnable_r = (byte)((buff[11] >> 3) & 0x01);
            WOR_r = (byte)(buff[11] & 0x07);
            KeysH_r = buff[12];
            KeysL_r = buff[13];
        }
        //转换结构体数据成byte型
        public void ConvertByteParamToBuff(ref byte[] buff)
        {
            // Writes three header bytes, then nine parameter bytes in the order
            // ConvertBuffToByteParam reads them. buff must hold at least 12 bytes.
            buff[0] = 0xC0;
            buff[1] = 0x00;
            // 0x09 equals the count of parameter bytes at indices 3–11.
            buff[2] = 0x09;//固定长度

            buff[3] = AddrH;
            buff[4] = AddrL;
            buff[5] = NETID;
            // Example: UartRate 3, UartParity 0 and AirRate 2 give 0x60|0x00|0x02 = 0x62, which
            // the decoder splits back into 3, 0 and 2.
            buff[6] = (byte)(UartRate << 5 | UartParity << 3 | AirRate);
            buff[7] = (byte)(PacketLen << 6 | Power_mode << 5 | ChannelRSSI << 4 | Power);
            buff[8] = Channel;
            buff[9] = (byte)(RSSI << 7 | TranslateMode << 6 | RelayEnable << 5 | LBT << 4 | WorEnable << 3 | WOR);

            buff[10] = KeysH;
            buff[11] = KeysL;
        }
        //转换结构体类型数据成byte型
        public void ConvertByteParamToBuff_r(ref byte[] buff)
        {
            // Same frame as ConvertByteParamToBuff, built from the _r fields with two 0xCF bytes
            // in front. It is 14 bytes long, with the parameters at indices 5–13.
            buff[0] = 0xcf;
            buff[1] = 0xcf;
            buff[2] = 0xc0;
            buff[3] = 0x00;
            buff[4] = 0x09;//固定长度

            buff[5] = AddrH_r;
            buff[6] = AddrL_r;
            buff[7] = NETID_r;
            buff[8] = (byte)(UartRate_r << 5 | UartParity_r << 3 | AirRate_r);
            buff[9] = (byte)(PacketLen_r << 6 | Power_mode_r << 5 | ChannelRSSI_r << 4 | Power_r);
            buff[10] = Channel_r;
            buff[11] = (byte)(RSSI_r << 7 | TranslateMode_r << 6 | RelayEnable_r << 5 | LBT_r << 4 | WorEnable_r << 3 | WOR_r);

            buff[12] = KeysH_r;
            buff[13] = KeysL_r;
        }
        /// <summary>
        /// Packs the plain fields into a new 12-byte frame and lists each byte as " 0x" plus two
        /// lowercase hex digits. For example, 0xC0 then 0x09 become " 0xc0 0x09", so the text
        /// starts with a space.
        /// </summary>
        public string ParamToString()
        {
            string str = "";
            byte[] frame = new byte[12];
            ConvertByteParamToBuff(ref frame);
            for (byte i = 0; i < frame.Length; i++)
            {
                // PadLeft keeps every byte two digits wide: 9 converts to "9", then pads to "09".
                str = str + " 0x" + Convert.ToString(frame[i], 16).PadLeft(2, '0');
            }
            return str;
        }
        /// <summary>
        /// Same as ParamToString, for the 14-byte frame built from the _r fields.
        /// </summary>
        public string ParamToString_r()
        {
            string str = "";
            byte[] frame = new byte[14];
            ConvertByteParamToBuff_r(ref frame);
            for (byte i = 0; i < frame.Length; i++)
            {
                str = str + " 0x" + Convert.ToString(frame[i], 16).PadLeft(2, '0');
            }
            return str;
        }
    }
}
