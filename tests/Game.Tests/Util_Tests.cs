/*
 * Checks two helpers: Util.Crypto's MD5 hashing of text in a given encoding, and Util.Colors'
 * parsing of hex colour strings.
 */
using Assets.Code.Auxiliary;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Util_Tests
    {
        [Fact]
        public void Device_hash_is_lower_case_md5_of_the_text_in_the_named_encoding()
        {
            // The standard MD5 of "abc", expected as 32 lower-case hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Util.Crypto.GetMD5HashString("abc"));
            // For non-ASCII text, the default encoding and UTF-16 give different bytes, so the
            // hashes must differ.
            Assert.NotEqual(Util.Crypto.GetMD5HashString("שלום"), Util.Crypto.GetMD5HashString("שלום", "utf-16"));
        }

        [Fact]
        public void Hex_colours_read_with_or_without_a_hash()
        {
            // Six hex digits give red, green and blue, with alpha read back as 0xFF.
            Assert.Equal(new Color32(0xFF, 0xCE, 0x00, 0xFF), (Color32)Util.Colors.HexToColor("FFCE00"));
            // A leading '#' makes no difference to the result.
            Assert.Equal(Util.Colors.HexToColor("FFCE00"), Util.Colors.HexToColor("#FFCE00"));
        }
    }
}
