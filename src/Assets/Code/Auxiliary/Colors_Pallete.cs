/*
 * Maps integer color ids to six-digit hex strings and converts them to Unity colors on request.
 * The constructor fills the table once, and GetSolmevikColor looks an id up and hands its string
 * to the static HexToColor parser, which can also be called directly with any hex text.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    public class Colors_Pallete
    {
        /// <summary>
        /// Keyed by color id. The ids fall in the 100–111, 200–230, 238–241 and 300–307 ranges, and
        /// the same hex value may appear under several ids.
        /// </summary>
        private Dictionary<int, string> _solnoniaColors;

        public Colors_Pallete()
        {
            // Dictionary.Add throws on a repeated key, so every id listed here must be distinct.
            _solnoniaColors = new Dictionary<int, string>();
            _solnoniaColors.Add(200, "3535FD");
            _solnoniaColors.Add(201, "6D3701");
            _solnoniaColors.Add(202, "333333");
            _solnoniaColors.Add(203, "02CC02");
            _solnoniaColors.Add(204, "FFCC00");
            _solnoniaColors.Add(205, "FF6600");
            _solnoniaColors.Add(206, "FF65CB");
            _solnoniaColors.Add(207, "C152F1");
            _solnoniaColors.Add(208, "FF0000");
            _solnoniaColors.Add(209, "EAEAEA");
            _solnoniaColors.Add(210, "FFCC00");
            _solnoniaColors.Add(211, "FE7756");
            _solnoniaColors.Add(212, "CC0099");
            _solnoniaColors.Add(213, "56BBFE");
            _solnoniaColors.Add(214, "01BA01");
            _solnoniaColors.Add(215, "00FFFF");
            _solnoniaColors.Add(216, "999900");
            _solnoniaColors.Add(217, "CCCCCC");
            _solnoniaColors.Add(218, "65FF00");
            _solnoniaColors.Add(219, "FFFF00");
            _solnoniaColors.Add(220, "A22BD5");
            _solnoniaColors.Add(221, "FCD194");
            _solnoniaColors.Add(222, "1BBAAA");
            _solnoniaColors.Add(223, "6D6D04");
            _solnoniaColors.Add(224, "BD8006");
            _solnoniaColors.Add(225, "FF9DCE");
            _solnoniaColors.Add(226, "660099");
            _solnoniaColors.Add(227, "FF0099");
            _solnoniaColors.Add(228, "BB3705");
            _solnoniaColors.Add(229, "99CCCC");
            _solnoniaColors.Add(230, "4AFF6E");
            _solnoniaColors.Add(238, "D069CE");
            _solnoniaColors.Add(239, "6600FF");
            _solnoniaColors.Add(240, "B7FFAD");
            _solnoniaColors.Add(241, "20295B");
            _solnoniaColors.Add(300, "0DB5EE");
            _solnoniaColors.Add(301, "4B04F7");
            _solnoniaColors.Add(302, "FA0DF6");
            _solnoniaColors.Add(303, "FC0404");
            _solnoniaColors.Add(304, "1D9103");
            _solnoniaColors.Add(305, "F7F404");
            _solnoniaColors.Add(306, "000000");
            _solnoniaColors.Add(307, "FFFFFF");
            _solnoniaColors.Add(100, "F7BB96");
            _solnoniaColors.Add(101, "FCB46C");
            _solnoniaColors.Add(102, "FC9C6C");
            _solnoniaColors.Add(103, "D7995C");
            _solnoniaColors.Add(104, "A3734F");
            _solnoniaColors.Add(105, "FFCC00");
            _solnoniaColors.Add(106, "4BB107");
            _solnoniaColors.Add(107, "06B1A1");
            _solnoniaColors.Add(108, "0590CB");
            _solnoniaColors.Add(109, "B534E6");
            _solnoniaColors.Add(110, "EE51D4");
            _solnoniaColors.Add(111, "E2254F");
        }

        /// <summary>
        /// Returns Color.clear (all channels zero, fully transparent) for any id not in the table,
        /// such as 231, instead of throwing.
        /// </summary>
        public Color GetSolmevikColor(int colorId)
        {
            if (_solnoniaColors == null)
            {
                return Color.clear;
            }
            if (_solnoniaColors.ContainsKey(colorId))
            {
                return HexToColor(_solnoniaColors[colorId]);
            }
            return Color.clear;
        }

        /// <summary>
        /// Reads the first six characters after an optional prefix as red, green and blue byte
        /// pairs. Alpha defaults to 255, which is fully opaque.
        /// </summary>
        public static Color HexToColor(string hex, byte alpha = 255)
        {
            // Keeps only the text after the first 'x', so "0x10FF80" becomes "10FF80".
            if (hex.Contains("x"))
            {
                hex = hex.Split('x')[1];
            }
            // For "10FF80" this gives r = 16, g = 255 and b = 128. Fewer than six characters make
            // Substring throw, and non-hex digits make byte.Parse throw a FormatException.
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            // Color32 converts implicitly to Color by dividing each byte by 255, so 128 becomes
            // about 0.502.
            return new Color32(r, g, b, alpha);
        }
    }
}
