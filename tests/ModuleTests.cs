using System;
using System.Text;
using Xunit;

namespace RF_Setting_E22_.Tests
{
    /// <summary>
    /// The rules under the jobs: Module's frames, models and hints, the RingBuff and the CRC.
    /// </summary>
    public class ModuleTests
    {
        [Fact]
        public void FramesPackAndUnpackLocalAndRemote()
        {
            Module m = new Module { AddrH = 1, AddrL = 2, NETID = 3, UartRate = 3, AirRate = 2, PacketLen = 1, Power_mode = 1, ChannelRSSI = 1, Power = 3, Channel = 23, RSSI = 1, TranslateMode = 1, LBT = 1, WorEnable = 1, WOR = 5, KeysH = 4, KeysL = 5 };
            byte[] local = new byte[12];
            m.ConvertByteParamToBuff(ref local);
            Assert.Equal(new byte[] { 0xC0, 0, 9, 1, 2, 3, 0x62, 0x73, 23, 0xDD, 4, 5 }, local);
            Assert.Equal(" 0xc0 0x00 0x09 0x01 0x02 0x03 0x62 0x73 0x17 0xdd 0x04 0x05", m.ParamToString());

            Module r = new Module();
            r.ConvertBuffToByteParam_r(new byte[] { 0xCF, 0xCF, 0xC1, 0, 9, 1, 2, 3, 0x62, 0x73, 23, 0xDD, 4, 5 });
            Assert.Equal(new byte[] { 1, 2, 3, 3, 0, 2, 1, 1, 1, 3, 23, 1, 1, 0, 1, 1, 5, 4, 5 },
                new[] { r.AddrH_r, r.AddrL_r, r.NETID_r, r.UartRate_r, r.UartParity_r, r.AirRate_r, r.PacketLen_r, r.Power_mode_r, r.ChannelRSSI_r, r.Power_r, r.Channel_r, r.RSSI_r, r.TranslateMode_r, r.RelayEnable_r, r.LBT_r, r.WorEnable_r, r.WOR_r, r.KeysH_r, r.KeysL_r });
            byte[] remote = new byte[14];
            r.ConvertByteParamToBuff_r(ref remote);
            Assert.Equal(new byte[] { 0xCF, 0xCF, 0xC0, 0, 9, 1, 2, 3, 0x62, 0x73, 23, 0xDD, 4, 5 }, remote);
            Assert.StartsWith(" 0xcf 0xcf 0xc0 0x00 0x09 0x01", r.ParamToString_r());

            Module back = new Module();
            back.ConvertBuffToByteParam(local);
            Assert.Equal(m.ParamToString(), back.ParamToString());
        }

        [Fact]
        public void GetModelsTypeFollowsFamilyBandAndPower()
        {
            Module m = new Module();
            Assert.Equal("E22-400T22S", m.GetModelsType(0x22, 4, 22));
            Assert.Equal("E22-400T37S", m.GetModelsType(0x22, 10, 37));
            Assert.Equal("E22-230T33S", m.GetModelsType(0x22, 2, 33));
            Assert.Equal("900-900T30S", m.GetModelsType(0x22, 11, 30));
            Assert.Equal("E90-DTU(230SL37)", m.GetModelsType(0x90, 2, 37));
            Assert.Equal("E310-400T23S", m.GetModelsType(0x31, 10, 23));
            Assert.Equal("E310-230T23S", m.GetModelsType(0x31, 2, 23));
            Assert.Equal("E29-400T22S", m.GetModelsType(0x1D, 4, 22));
            Assert.Equal("E22P-400T30S", m.GetModelsType(0x16, 4, 30));
            Assert.Equal("E290-900T20S", m.GetModelsType(0x122, 11, 20));
            // A family without a matching band or power falls through to the default.
            Assert.Equal("E310-900T23S", m.GetModelsType(0x22, 4, 20));
            Assert.Equal("E310-900T23S", m.GetModelsType(0x77, 4, 22));
            Assert.Throws<IndexOutOfRangeException>(() => m.GetModelsType(0x22, 0, 22));
        }

        [Fact]
        public void EnumStrGetGivesEachBoxItsRange()
        {
            Module m = new Module();
            try
            {
                Assert.Equal("", m.EnumStrGet(Module.TextBoxEnum.ChannelSet_Order, 0));
                E22.deviceModelsType = "E22-230T30S";
                Assert.Equal("Decimal Format, 0 -- 64", m.EnumStrGet(Module.TextBoxEnum.ChannelSet_Order, 0));
                Assert.Equal("十进制，0 -- 255", m.EnumStrGet(Module.TextBoxEnum.NETIDSet_Order, 1));
                Assert.Equal("Decimal Format，0 -- 65535", m.EnumStrGet(Module.TextBoxEnum.KeysSet_Order, 0));
                E22.deviceModelsType = "E310-230T23S";
                Assert.Equal("Decimal Format, 0 -- 64", m.EnumStrGet(Module.TextBoxEnum.ChannelSet_Order, 0));
                E22.deviceModelsType = "900-900T22S";
                Assert.Equal("十进制, 0 -- 80", m.EnumStrGet(Module.TextBoxEnum.ChannelSet_Order, 1));
                E22.deviceModelsType = "E90-DTU(400SL37)";
                Assert.Equal("Decimal Format, 0 -- 83", m.EnumStrGet(Module.TextBoxEnum.ChannelSet_Order, 0));
            }
            finally
            {
                E22.deviceModelsType = "";
            }
        }

        [Fact]
        public void RingBuffWrapsAroundAndStopsWhenEmpty()
        {
            RingBuff fifo = new RingBuff(10);
            byte[] outbuf = new byte[8];
            fifo.FIFO_Write(new byte[8], 8);
            fifo.FIFO_Read(ref outbuf, 8);
            fifo.FIFO_Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 6);
            Assert.Equal(6, fifo.FIFO_GetSize());
            Assert.Equal(6, fifo.FIFO_Read(ref outbuf, 8));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, new ArraySegment<byte>(outbuf, 0, 6));
            Assert.Equal(0, fifo.FIFO_Read(ref outbuf, 1));
            Assert.Equal(0, fifo.FIFO_GetSize());
        }

        [Fact]
        public void CrcCheckValueFromZeros()
        {
            Assert.Equal(0x31C3, new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(Encoding.ASCII.GetBytes("123456789"), 0, 9));
        }
    }
}
