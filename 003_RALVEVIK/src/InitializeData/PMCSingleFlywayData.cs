/*
 * Records the identity, versions, health and border state of one flyway on top of a PositionData
 * pose. The internal Set methods turn raw unsigned words into display strings and pick derived
 * values such as the major firmware version and FlywayModel. LoadErrorFlags unpacks a 32-bit
 * status word into 22 parallel slots of ErrorStatuses and ErrorMessages, and slot i of each array
 * describes the same condition. When the read failed, every slot becomes UNKNOWN.
 */
using PMCLIB;
using System;
using System.Linq;

namespace RALVEVIK;

internal class SingleFlywayData : PositionData
{
	/// <summary>
	/// Four nullable entries stay null until assigned, so a border with no reported status reads as
	/// null rather than a default enum value.
	/// </summary>
	public BORDERSTATUS?[] BorderStatus { get; internal set; } = new BORDERSTATUS?[4];

	public FLYWAYSTATUS[] ErrorStatuses { get; private set; }

	public string[] ErrorMessages { get; private set; }

	public Flyway FlywayType { get; internal set; }

	/// <summary>
	/// Scales the PMCConstants size for the current type by 1000 and rounds half to even before
	/// casting to int.
	/// </summary>
	public int FlywaySizeXmm => (int)Math.Round(PMCConstants.GetFlywaySizeX((int)FlywayType) * 1000.0, 0);

	public int FlywaySizeYmm => (int)Math.Round(PMCConstants.GetFlywaySizeY((int)FlywayType) * 1000.0, 0);

	public int FlywayLogicID { get; internal set; }

	public int ProvinceID { get; internal set; }

	public SECTORTYPE ProvinceType { get; internal set; }

	public double PowerConsumptionW { get; internal set; }

	public double CPUTempC { get; internal set; }

	public double AmpTempC { get; internal set; }

	public double MotorTempC { get; internal set; }

	public FLYWAYPOWERUPSTATE PowerState { get; internal set; }

	public SECTORSTATE ProvinceState { get; internal set; }

	public ZONESTATE ZoneState { get; internal set; }

	public int MajorFirmwareVersion { get; internal set; }

	public bool IsIncompatibleFlyway { get; internal set; }

	public string SerialNumber { get; private set; }

	public string FirmwareVersion { get; private set; }

	public string DataVersion { get; private set; }

	public string FlywayGeneration { get; private set; }

	public string FlywayFirmwareGeneration { get; private set; }

	public string FlywaySeries { get; private set; }

	public FLYWAYSUBSERIES FlywayModel { get; private set; }

	public SingleFlywayData()
	{
		// Both arrays have 22 slots and must stay the same length, because LoadErrorFlags writes
		// the same indexes in each.
		ErrorStatuses = new FLYWAYSTATUS[22];
		ErrorMessages = new string[22];
		SerialNumber = "";
		FirmwareVersion = "";
		DataVersion = "";
		FlywaySeries = "";
	}

	/// <summary>
	/// The upper word is shown as at least four hex digits. The lower word is decimal when isBnR is
	/// set and hex otherwise, so UpperW 0x1A with LowerW 300 gives 001A-300 or 001A-012C.
	/// </summary>
	internal void SetSerialNumber(uint UpperW, uint LowerW, bool isBnR)
	{
		if (isBnR)
		{
			SerialNumber = UpperW.ToString("X4") + "-" + LowerW.ToString();
		}
		else
		{
			SerialNumber = UpperW.ToString("X4") + "-" + LowerW.ToString("X4");
		}
	}

	internal void SetFirmwareVersion(uint firmwareVersion)
	{
		// Values up to and including 0x211E count as major version 1, anything above as 2.
		if (firmwareVersion <= Convert.ToUInt32("211E", 16))
		{
			MajorFirmwareVersion = 1;
		}
		else
		{
			MajorFirmwareVersion = 2;
		}
		// GetBytes gives the least significant byte first on a little-endian machine, and
		// reversing puts the most significant byte first, so 0x0102211E becomes the text
		// 01-02-21-1E.
		byte[] bytes = BitConverter.GetBytes(firmwareVersion);
		Array.Reverse(bytes);
		FirmwareVersion = BitConverter.ToString(bytes);
	}

	internal void SetDataVersion(uint dataVersion)
	{
		byte[] bytes = BitConverter.GetBytes(dataVersion);
		Array.Reverse(bytes);
		DataVersion = BitConverter.ToString(bytes);
	}

	internal void SetFlywayFirmwareGeneration(uint flwFirmGen)
	{
		// After reversal the last two bytes are the low 16 bits, most significant first, so
		// 0xAABB1234 gives 12-34 and the upper 16 bits are dropped.
		byte[] value = BitConverter.GetBytes(flwFirmGen).Reverse().ToArray();
		FlywayFirmwareGeneration = BitConverter.ToString(value.Skip(2).Take(2).ToArray());
	}

	internal void SetFlywaySeries(uint flwSeries, uint flwGen)
	{
		// Only the two low bytes of each word are used. The lowest byte of flwSeries is the series
		// number and the next is the sub-series; the generation prints its lowest byte, a dot,
		// then the next byte, in hex without padding. For example, flwSeries 0x0203 and flwGen
		// 0x0110 give series 3, sub-series 2 and generation 10.1.
		byte[] seriesBytes = BitConverter.GetBytes(flwSeries).ToArray();
		byte[] generationBytes = BitConverter.GetBytes(flwGen);
		uint seriesNumber = seriesBytes[0];
		uint subSeries = seriesBytes[1];
		string generationText = $"{generationBytes[0]:X}.{generationBytes[1]:X}";
		// A sub-series that names an enum member appears by name; any other value is written as
		// Unknown, and FlywayModel falls back to AS.
		if (Enum.IsDefined(typeof(FLYWAYSUBSERIES), subSeries))
		{
			FlywaySeries = $"S{seriesNumber}-{(FLYWAYSUBSERIES)subSeries}-{generationText}";
			FlywayModel = (FLYWAYSUBSERIES)subSeries;
		}
		else
		{
			FlywaySeries = $"S{seriesNumber}-Unknown-{generationText}";
			FlywayModel = FLYWAYSUBSERIES.AS;
		}
	}

	/// <summary>
	/// Each slot reads one bit, or a pair of bits for under- and overvoltage, and the text for the
	/// abnormal state carries a B[n] tag naming the bit. Slot order does not follow bit order: bits
	/// 0 to 15 fill slots 0 to 13, bits 21 to 31 fill slots 14 to 19, and bits 16 and 17 fill slots
	/// 20 and 21. Bits 18 to 20 are not read.
	/// </summary>
	internal void LoadErrorFlags(int errorFlag, PMCRTN readStatus)
	{
		if (readStatus == PMCRTN.PMCRTN_OK)
		{
			// Bits 0 and 1 mark enabled and ready when set, but both outcomes are recorded as
			// GOOD, so these two slots change only the message.
			if ((errorFlag & 1) == 1)
			{
				ErrorMessages[0] = "Amplifier Enable Status:Enabled";
				ErrorStatuses[0] = FLYWAYSTATUS.GOOD;
			}
			else
			{
				ErrorMessages[0] = "Amplifier Enable B[0] Status:Disabled";
				ErrorStatuses[0] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 2) == 2)
			{
				ErrorMessages[1] = "Power Up Status:Ready";
				ErrorStatuses[1] = FLYWAYSTATUS.GOOD;
			}
			else
			{
				ErrorMessages[1] = "Power Up B[1] Status:Not Ready";
				ErrorStatuses[1] = FLYWAYSTATUS.GOOD;
			}
			// Bit 2 is active-high: a set bit means a good link, and a clear bit is reported as
			// ERROR.
			if ((errorFlag & 4) == 4)
			{
				ErrorMessages[2] = "Internal BUS Link Status:Good Link";
				ErrorStatuses[2] = FLYWAYSTATUS.GOOD;
			}
			else
			{
				ErrorMessages[2] = "Internal BUS Link B[2] Status:Bad Link";
				ErrorStatuses[2] = FLYWAYSTATUS.ERROR;
			}
			if ((errorFlag & 8) == 8)
			{
				ErrorMessages[3] = "Motor Coil Current B[3]:Over Limit";
				ErrorStatuses[3] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[3] = "Motor Coil Current:Normal";
				ErrorStatuses[3] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x10) == 16)
			{
				ErrorMessages[4] = "Motor Power Supply B[4]:Over Current";
				ErrorStatuses[4] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[4] = "Motor Power Supply:Normal";
				ErrorStatuses[4] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x20) == 32)
			{
				ErrorMessages[5] = "Logic Power Supply B[5]:Error";
				ErrorStatuses[5] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[5] = "Logic Power Supply:Normal";
				ErrorStatuses[5] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x40) == 64)
			{
				ErrorMessages[6] = "CPU Voltage 3 B[6]:Error";
				ErrorStatuses[6] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[6] = "CPU Voltage 3:Normal";
				ErrorStatuses[6] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x80) == 128)
			{
				ErrorMessages[7] = "CPU Voltage 2 B[7]:Error";
				ErrorStatuses[7] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[7] = "CPU Voltage 2:Normal";
				ErrorStatuses[7] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x100) == 256)
			{
				ErrorMessages[8] = "CPU Voltage 1 B[8]:Error";
				ErrorStatuses[8] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[8] = "CPU Voltage 1:Normal";
				ErrorStatuses[8] = FLYWAYSTATUS.GOOD;
			}
			// Undervoltage is tested first, so if bits 9 and 10 are both set, only the
			// undervoltage message is kept. Example: errorFlag 0x207 sets bits 0, 1, 2 and 9,
			// giving enabled, ready, a good link and slot 9 as an undervoltage ERROR, while slot
			// 21 reads Off but stays GOOD.
			if ((errorFlag & 0x200) == 512)
			{
				ErrorMessages[9] = "Power Supply 24V B[9]:Undervoltage";
				ErrorStatuses[9] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & 0x400) == 1024)
			{
				ErrorMessages[9] = "Power Supply 24V B[10]:Overvoltage";
				ErrorStatuses[9] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[9] = "Power Supply 24V:Normal";
				ErrorStatuses[9] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x800) == 2048)
			{
				ErrorMessages[10] = "Power Supply 12V B[11]:Undervoltage";
				ErrorStatuses[10] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & 0x1000) == 4096)
			{
				ErrorMessages[10] = "Power Supply 12V B[12]:Overvoltage";
				ErrorStatuses[10] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[10] = "Power Supply 12V:Normal";
				ErrorStatuses[10] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x2000) == 8192)
			{
				ErrorMessages[11] = "CPU Temperature Status B[13]:Error";
				ErrorStatuses[11] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[11] = "CPU Temperature Status:Normal";
				ErrorStatuses[11] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x4000) == 16384)
			{
				ErrorMessages[12] = "Amplifier Temperature Status B[14]:Error";
				ErrorStatuses[12] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[12] = "Amplifier Temperature Status:Normal";
				ErrorStatuses[12] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x8000) == 32768)
			{
				ErrorMessages[13] = "Motor Temperature Status B[15]:Error";
				ErrorStatuses[13] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[13] = "Motor Temperature Status:Normal";
				ErrorStatuses[13] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x200000) == 2097152)
			{
				ErrorMessages[14] = "PMNet Communication B[21]:Error";
				ErrorStatuses[14] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[14] = "PMNet Communication:Normal";
				ErrorStatuses[14] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x400000) == 4194304)
			{
				ErrorMessages[15] = "Internal Voltage 1 Status B[22]:Undervoltage";
				ErrorStatuses[15] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & 0x800000) == 8388608)
			{
				ErrorMessages[15] = "Internal Voltage 1 Status B[23]:Overvoltage";
				ErrorStatuses[15] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[15] = "Internal Voltage 1 Status:Normal";
				ErrorStatuses[15] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x1000000) == 16777216)
			{
				ErrorMessages[16] = "Internal Voltage 2 Status B[24]:Undervoltage";
				ErrorStatuses[16] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & 0x2000000) == 33554432)
			{
				ErrorMessages[16] = "Internal Voltage 2 Status B[25]:Overvoltage";
				ErrorStatuses[16] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[16] = "Internal Voltage 2 Status:Normal";
				ErrorStatuses[16] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x4000000) == 67108864)
			{
				ErrorMessages[17] = "Internal Voltage 3 Status B[26]:Undervoltage";
				ErrorStatuses[17] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & 0x8000000) == 134217728)
			{
				ErrorMessages[17] = "Internal Voltage 3 Status B[27]:Overvoltage";
				ErrorStatuses[17] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[17] = "Internal Voltage 3 Status:Normal";
				ErrorStatuses[17] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x10000000) == 268435456)
			{
				ErrorMessages[18] = "Internal Voltage 4 Status B[28]:Undervoltage";
				ErrorStatuses[18] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & 0x20000000) == 536870912)
			{
				ErrorMessages[18] = "Internal Voltage 4 Status B[29]:Overvoltage";
				ErrorStatuses[18] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[18] = "Internal Voltage 4 Status:Normal";
				ErrorStatuses[18] = FLYWAYSTATUS.GOOD;
			}
			// Bit 31 is the sign bit of the int, so its overvoltage test masks with int.MinValue
			// and checks for nonzero instead of comparing with a positive constant.
			if ((errorFlag & 0x40000000) == 1073741824)
			{
				ErrorMessages[19] = "Internal Voltage 5 Status B[30]:Undervoltage";
				ErrorStatuses[19] = FLYWAYSTATUS.ERROR;
			}
			else if ((errorFlag & int.MinValue) != 0)
			{
				ErrorMessages[19] = "Internal Voltage 5 Status B[31]:Overvoltage";
				ErrorStatuses[19] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[19] = "Internal Voltage 5 Status:Normal";
				ErrorStatuses[19] = FLYWAYSTATUS.GOOD;
			}
			// Bit 16 set is a safety-shutdown ERROR. For bit 17 a set bit means good, and a clear
			// bit is still GOOD but with an Off message.
			if ((errorFlag & 0x10000) == 65536)
			{
				ErrorMessages[20] = "STO Diagnostics Status B[16]: Safety Shutdown Engaged";
				ErrorStatuses[20] = FLYWAYSTATUS.ERROR;
			}
			else
			{
				ErrorMessages[20] = "STO Diagnostics Status B[16]: Normal";
				ErrorStatuses[20] = FLYWAYSTATUS.GOOD;
			}
			if ((errorFlag & 0x20000) == 131072)
			{
				ErrorMessages[21] = "Power Supply 12V Powerup:Good";
				ErrorStatuses[21] = FLYWAYSTATUS.GOOD;
			}
			else
			{
				ErrorMessages[21] = "Power Supply 12V Powerup B[17]:Off";
				ErrorStatuses[21] = FLYWAYSTATUS.GOOD;
			}
			// Returning here keeps the decoded values from being overwritten by the unknown-status
			// fill below.
			return;
		}
		// A failed read marks every slot UNKNOWN whatever errorFlag holds; the messages say
		// Unknown except slot 2, which reports Bad Link.
		for (int i = 0; i < ErrorStatuses.Length; i++)
		{
			ErrorStatuses[i] = FLYWAYSTATUS.UNKNOWN;
		}
		ErrorMessages[0] = "Amplifier Enable Status:Unknown";
		ErrorMessages[1] = "Power Up Status:Unknown";
		ErrorMessages[2] = "Internal BUS Link Status:Bad Link";
		ErrorMessages[3] = "Motor Coil Current:Unknown";
		ErrorMessages[4] = "Motor Power Supply Over Current:Unknown";
		ErrorMessages[5] = "CPU Voltage 1:Unknown";
		ErrorMessages[6] = "CPU Voltage 2:Unknown";
		ErrorMessages[7] = "CPU Voltage 3:Unknown";
		ErrorMessages[8] = "CPU Voltage 4:Unknown";
		ErrorMessages[9] = "Power Supply 24V Voltage:Unknown";
		ErrorMessages[10] = "Power Supply 12V Voltage:Unknown";
		ErrorMessages[11] = "CPU Temperature Status:Unknown";
		ErrorMessages[12] = "Amplifier Temperature Status:Unknown";
		ErrorMessages[13] = "Motor Temperature Status:Unknown";
		ErrorMessages[14] = "PMNet Communication:Unknown";
		ErrorMessages[15] = "Internal Voltage 1:Unknown";
		ErrorMessages[16] = "Internal Voltage 2:Unknown";
		ErrorMessages[17] = "Internal Voltage 3:Unknown";
		ErrorMessages[18] = "Internal Voltage 4:Unknown";
		ErrorMessages[19] = "Internal Voltage 5:Unknown";
		ErrorMessages[20] = "Reference:Unknown";
		ErrorMessages[21] = "Power Supply 12V Powerup:Unknown";
	}
}
