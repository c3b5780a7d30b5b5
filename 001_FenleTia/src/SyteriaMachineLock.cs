/*
 * Stores a machine serial. getMachineSerial returns it, or an empty string if none was set, so
 * callers never get null.
 */
namespace FenleTia
{
	class SyteriaMachineLock
	{
		private string machineSerial;

		string machine_serial
		{
			get
			{
				return machineSerial;
			}

			set
			{
				machineSerial = value;
			}
		}

		public void setMachineLock(string serial)
		{
			machine_serial = serial;
		}

		public string getMachineSerial()
		{
			if (machine_serial == null || machine_serial.Equals(""))
			{
				return "";
			}

			else
			{
				return machine_serial;
			}
		}
	}
}
