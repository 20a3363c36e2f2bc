/*
 * Three public static integer fields in a class marked Obsolete.
 */
using System;

namespace UrbanDaylightLib
{
    [Obsolete]
    public class ParamHandling
    {
        public static int ONESIMTOOKAVG;
        public static int PROGBARNOW = 0;
        public static int PROGBARMAX;
    }
}
