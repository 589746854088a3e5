public static class Constants
{
    // 0 keeps the optional diagnostics quiet; 1 and above print them.
    public static int debug_level = 0;
}
