// Stand-in for the registration-code check, whose key scheme is not in the project.
// It refuses every code, so the licence and the trial stay in force.
namespace com.Drareno.Utility
{
    public static class MyCode
    {
        public static bool Decrypt(string code)
        {
            return false;
        }
    }
}
