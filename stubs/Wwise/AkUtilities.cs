// Stand-in for the Wwise Unity integration's AkUtilities (the Wwise SDK is not available here).
using System.Text;

public static class AkUtilities
{
    public static class ShortIDGenerator
    {
        // Wwise short ID: the 32-bit FNV-1 hash of the lower-cased name.
        public static uint Compute(string in_name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(in_name.ToLowerInvariant()))
            {
                hash *= 16777619;
                hash ^= b;
            }
            return hash;
        }
    }
}
