// Stand-in for OpenDMX (the Enttec Open DMX USB wrapper): one DMX universe whose channel values are kept; no device is attached, so nothing is sent.
public static class OpenDMX {
	// Slot 0 is the start code, slots 1..512 the channels.
	public static byte[] buffer = new byte[513];
	public static bool enabled;

	public static void start () {
		enabled = true;
	}

	public static void setDmxValue (int channel, byte value) {
		buffer[channel] = value;
	}
}
