/*
 * Holds one compile-time string constant of path markup for drawing code, readable without an
 * instance. The value is used exactly as written here: changing any number changes the drawn
 * outline.
 */
namespace DrameMex.Mobile.Constants
{
    public class DrawingConstants
    {
        public const string DropPath = "M3951 12642 c-44 -193 -156 -613 -221 -827 -314 -1042 -738 -1994 -1288 -2890 -242 -395 -429 -670 -922 -1360 -185 -258 -395 -555 -467 -660 -647 -941 -933 -1640 -1029 -2510 -22 -197 -25 -750 -6 -950 94 -959 389 -1677 936 -2278 207 -226 526 -477 823 -646 822 -467 1903 -630 2948 -446 1149 203 1997 850 2413 1841 161 382 257 787 309 1299 24 246 24 786 0 985 -84 674 -298 1255 -773 2093 -46 81 -221 376 -388 655 -510 852 -637 1074 -855 1491 -668 1271 -1125 2614 -1396 4095 -25 137 -46 251 -48 252 -1 1 -17 -64 -36 -144z";
    }
}
