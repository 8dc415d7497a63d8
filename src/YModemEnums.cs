/*
 * Names CRC starting values and the two YModem transfer modes, plain and 1K.
 */
namespace RF_Setting_E22_
{
    public enum InitialCrcValue : int
    {
        Zeros = 0,
        NonZero1 = 0xFFFF,
        NonZero2 = 0x1D0F
    }

    public enum YModemType : int
    {
        YModem = 0,
        YModem_1K = 1
    }
}
