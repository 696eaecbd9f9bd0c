// Stand-in for the phone viewer's head-tracking SDK (a device): only the magnet trigger the scripts read, set by the host.
public static class DInput
{
    public static int magnet_trigger;
}
