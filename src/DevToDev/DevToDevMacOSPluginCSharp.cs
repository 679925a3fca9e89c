/*
 * Exposes static string getters that all return null and void methods with empty bodies, so every
 * call yields null or changes nothing. MacOSHelperNative declares no members at all.
 */
namespace DevToDev
{
    public class MacOSHelperNative
    {
    }

    public class MacOSHelper
    {
        public static string dtd_g()
        {
            return null;
        }

        public static string dtd_o()
        {
            return null;
        }

        public static string dtd_p()
        {
            return null;
        }

        public static string dtd_a()
        {
            return null;
        }

        public static string dtd_e()
        {
            return null;
        }

        public static string dtd_f()
        {
            return null;
        }

        public static string dtd_d()
        {
            return null;
        }

        public static void dtd_z()
        {
        }

        public static string dtd_i(string value)
        {
            return null;
        }

        public static void dtd_j(string value)
        {
        }
    }
}
